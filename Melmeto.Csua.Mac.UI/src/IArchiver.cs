/*
 * Converts Foundation objects to archived NSData, and back to a requested type.
 */
using Foundation;

namespace Melmeto.Csua.Mac.UI
{
    public interface IArchiver
    {
        NSData ArchiveProperty(NSObject value);

        T UnarchiveProperty<T>(NSData data) where T : NSObject;
    }
}
