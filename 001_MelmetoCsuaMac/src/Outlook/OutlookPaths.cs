using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;
using static System.Environment;
using static System.IO.Path;
using static System.Runtime.InteropServices.RuntimeInformation;

namespace Melmeto.Csua.Mac.Outlook {
    /// <summary>
    /// Supplies the Outlook locations that the profile and account loaders build their paths from.
    /// </summary>
    internal sealed class OutlookPaths : IOutlookPaths {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OutlookPaths() {
        }
    }
}
