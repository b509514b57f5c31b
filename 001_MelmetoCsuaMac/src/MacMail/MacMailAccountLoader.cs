using System.Data.Common;
using Microsoft.Extensions.Logging;

namespace Melmeto.Csua.Mac.MacMail
{
    using PropertyList;

    internal sealed class MacMailAccountLoader : IMacMailAccountLoader
    {
        private readonly DbProviderFactory _dbProviderFactory;
        private readonly ILogger _logger;
        private readonly IMacMailPaths _paths;
        private readonly IPListEditor _pListEditor;
        private readonly IArchiveAccessor _archiveAccessor;

        public MacMailAccountLoader
        (
            ILogger<MacMailAccountLoader> logger,
            IMacMailPaths paths,
            IPListEditor pListEditor,
            DbProviderFactory dbProviderFactory,
            IArchiveAccessor archiveAccessor
        )
        {
            _logger = logger;
            _paths = paths;
            _pListEditor = pListEditor;
            _dbProviderFactory = dbProviderFactory;
            _archiveAccessor = archiveAccessor;
        }

        /// <summary>
        /// Column names match the account table that the loader reads.
        /// </summary>
        private sealed class AccountRecord
        {
            public long Z_PK { set; private get; }
            public string ZIDENTIFIER { set; private get; }
            public string ZUSERNAME { set; private get; }
        }
    
        public System.Collections.Generic.IReadOnlyCollection<MacMailAccount> GetAccounts() => throw new System.NotImplementedException();

}
}
