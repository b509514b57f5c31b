using System;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;
using static System.IO.Path;
using static System.String;

namespace Melmeto.Csua.Mac.Outlook {
    /// <summary>
    /// Finds the profiles under the Outlook paths and opens a database for each one through the
    /// factory.
    /// </summary>
    internal sealed class OutlookProfileLoader : IOutlookProfileLoader {
        private readonly IOutlookDatabaseFactory _databaseFactory;
        private readonly ILogger _logger;
        private readonly IOutlookPaths _paths;

        /// <summary>
        /// The database is created per profile by the factory rather than held here, so each
        /// profile gets its own.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OutlookProfileLoader(IOutlookPaths paths, IOutlookDatabaseFactory databaseFactory,
                                    ILogger<OutlookProfileLoader> logger) {
        }
    }
}
