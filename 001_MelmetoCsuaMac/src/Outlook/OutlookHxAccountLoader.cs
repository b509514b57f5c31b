using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Melmeto.Csua.Mac.PropertyList;
using Melmeto.Csua.Mac.PropertyList.Heirarchial;
using Microsoft.Extensions.Logging;
using static System.IO.Path;

namespace Melmeto.Csua.Mac.Outlook {
    /// <summary>
    /// Loads accounts for OutlookHxAccount through a property-list editor, using paths from
    /// IOutlookPaths.
    /// </summary>
    internal sealed class OutlookHxAccountLoader : IOutlookHxAccountLoader {
        /// <summary>
        /// Static so the pattern is built once, in the static constructor, and shared by all
        /// instances.
        /// </summary>
        private static readonly Regex KeyRegex;
        private readonly ILogger<OutlookHxAccountLoader> _logger;
        private readonly IOutlookPaths _paths;
        private readonly IPListEditor _pListEditor;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OutlookHxAccountLoader(ILogger<OutlookHxAccountLoader> logger, IOutlookPaths paths,
                                      IPListEditor pListEditor) {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static OutlookHxAccountLoader() {
        }
    }
}
