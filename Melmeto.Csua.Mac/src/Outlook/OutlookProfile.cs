/*
 * One Outlook profile folder with its open database and accounts; the constructor derives the
 * folder name and the paths to its data, preferences file and signatures folder once.
 */
using System.Collections.Generic;
using static System.IO.Path;

namespace Melmeto.Csua.Mac.Outlook {
    internal sealed class OutlookProfile {
        public OutlookProfile(string path, IOutlookDatabase database, IReadOnlyCollection<OutlookMailAccount> accounts) {
            ProfilePath = path;
            Database = database;
            Accounts = accounts;
            // Trailing separators are trimmed first, so '/x/Main Profile/' gives the name 'Main
            // Profile' instead of an empty string.
            Name = GetFileName(path.TrimEnd(DirectorySeparatorChar));
            DataPath = Combine(path, "Data");
            PreferencesPath = Combine(path, "ProfilePreferences.plist");
            SignaturesPath = Combine(DataPath, "Signatures");
        }

        public IReadOnlyCollection<OutlookMailAccount> Accounts {
            get;
        }

        public IOutlookDatabase Database {
            get;
        }

        public string DataPath {
            get;
        }

        public string Name {
            get;
        }

        public string PreferencesPath {
            get;
        }

        public string ProfilePath {
            get;
        }

        public string SignaturesPath {
            get;
        }
    }
}
