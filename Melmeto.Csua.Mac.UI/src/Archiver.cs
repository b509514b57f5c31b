/*
 * Converts Foundation objects to keyed-archive data and back.
 */
using Foundation;

namespace Melmeto.Csua.Mac.UI
{
    public sealed partial class Archiver : IArchiver
    {
        public NSData ArchiveProperty(NSObject value) => NSKeyedArchiver.ArchivedDataWithRootObject(value);

        /// <summary>
        /// A root of another type makes the cast throw.
        /// </summary>
        public T UnarchiveProperty<T>(NSData data) where T : NSObject => (T)NSKeyedUnarchiver.UnarchiveObject(data);
    }
}
