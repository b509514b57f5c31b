using Melmeto.Csua.Mac.MacMail;

namespace Melmeto.Csua.Mac.UI
{
    public sealed partial class ArchiveAccessor : IArchiveAccessor
    {
        private readonly IArchiver _archiver;

        /// <summary>
        /// Shares the archiver so all record identifiers are encoded one way.
        /// </summary>
        public ArchiveAccessor(IArchiver archiver)
        {
            _archiver = archiver;
        }

        /// <summary>
        /// The text of the archived value; a list gives its items comma separated.
        /// </summary>
        public string UnarchiveFromZValue(byte[] zValue)
            => _archiver.UnarchiveProperty<Foundation.NSObject>(Foundation.NSData.FromArray(zValue))?.ToString();
    }
}
