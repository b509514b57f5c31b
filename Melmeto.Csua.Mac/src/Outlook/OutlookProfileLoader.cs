/*
 * Builds the list of Outlook profiles by walking each profile folder and skipping any without a
 * Data/Outlook.sqlite database. For each remaining folder it opens the database through the
 * factory and awaits its user accounts. Profiles are loaded one after another, and a warning is
 * logged when none is found.
 */
using System;
using System.IO;
using Microsoft.Extensions.Logging;
using static System.IO.Path;
using static System.String;

namespace Melmeto.Csua.Mac.Outlook {
    internal sealed class OutlookProfileLoader : IOutlookProfileLoader {
        private readonly IOutlookDatabaseFactory _databaseFactory;
        private readonly ILogger _logger;
        private readonly IOutlookPaths _paths;

        public OutlookProfileLoader(IOutlookPaths paths, IOutlookDatabaseFactory databaseFactory,
                                    ILogger<OutlookProfileLoader> logger) {
            _paths = paths;
            _databaseFactory = databaseFactory;
            _logger = logger;
        }

        /// <summary>
        /// One profile per folder that holds a database, with the accounts read from it.
        /// </summary>
        public async System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<OutlookProfile>> LoadOutlookProfilesAsync(
            System.Threading.CancellationToken cancel) {
            var profiles = new System.Collections.Generic.List<OutlookProfile>();

            foreach (var profilePath in _paths.GetProfilePaths()) {
                var databasePath = Combine(profilePath, "Data", "Outlook.sqlite");

                // Folders without the database file are passed over silently; only an empty
                // overall result is logged.
                if (!File.Exists(databasePath)) {
                    continue;
                }

                var database = _databaseFactory.CreateDatabase(databasePath);
                // The cancellation token reaches the database read; a cancelled or failed read
                // ends the whole load, and no partial list is returned.
                var accounts = await database.GetUserAccountsAsync(cancel).ConfigureAwait(false);
                profiles.Add(new OutlookProfile(profilePath, database, accounts));
            }

            if (profiles.Count == 0) {
                _logger.LogWarning(Melmeto.Csua.Mac.Properties.Resources.OutlookProfilesNotFound);
            }

            return profiles;
        }
    }
}
