/*
 * Declares unarchiving a ZValue byte array into a string.
 */
namespace Melmeto.Csua.Mac.MacMail
{
    public interface IArchiveAccessor
    {
        string UnarchiveFromZValue(byte[] zValue);
    }
}
