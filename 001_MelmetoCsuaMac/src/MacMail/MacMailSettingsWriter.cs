using System.Data.Common;
using Melmeto.Csua.Mac.Configuration;
using Microsoft.Extensions.Logging;

namespace Melmeto.Csua.Mac.MacMail
{
    using PropertyList;

    /// <summary>
    /// Holds the dependencies used to write Apple Mail settings under the configured options.
    /// </summary>
    internal sealed class MacMailSettingsWriter : IMacMailSettingsWriter
    {
        private readonly IMacMailPaths _macMailPaths;
        private readonly IPListEditor _pListEditor;
        private readonly MacMailOptions _macMailOptions;
        private readonly ILogger<MacMailSettingsWriter> _logger;

        public MacMailSettingsWriter(IPListEditor pListEditor, IMacMailPaths macMailPaths,
            ILogger<MacMailSettingsWriter> logger, MacMailOptions macMailOptions)
        {
            _macMailPaths = macMailPaths;
            _logger = logger;
            _pListEditor = pListEditor;
            _macMailOptions = macMailOptions;
        }
    
        public System.Threading.Tasks.Task WriteSettingsAsync(System.Collections.Generic.IReadOnlyCollection<MacMailAccount> accounts, System.Threading.CancellationToken cancel) => throw new System.NotImplementedException();

}
}
