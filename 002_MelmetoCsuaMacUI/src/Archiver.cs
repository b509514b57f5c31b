using Foundation;

namespace Melmeto.Csua.Mac.UI
{
    public sealed partial class Archiver : IArchiver
    {
    }
}
