using System.Collections.Generic;
using System.Runtime.CompilerServices;
using static System.IO.Path;

namespace Melmeto.Csua.Mac.Outlook {
    /// <summary>
    /// One Outlook profile on disk, with its database and the mail accounts read from it.
    /// </summary>
    internal sealed class OutlookProfile {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OutlookProfile(string path, IOutlookDatabase database, IReadOnlyCollection<OutlookMailAccount> accounts) {
            ProfilePath = path;
            Database = database;
            Accounts = accounts;
            Name = GetFileName(path.TrimEnd(DirectorySeparatorChar));
            DataPath = Combine(path, "Data");
            PreferencesPath = Combine(path, "ProfilePreferences.plist");
            SignaturesPath = Combine(DataPath, "Signatures");
        }

        public IReadOnlyCollection<OutlookMailAccount> Accounts {
            [MethodImpl(MethodImplOptions.NoInlining)] get;
        }

        public IOutlookDatabase Database {
            [MethodImpl(MethodImplOptions.NoInlining)] get;
        }

        /// <summary>
        /// DataPath, PreferencesPath and SignaturesPath all live under ProfilePath, so they move
        /// together if the profile moves.
        /// </summary>
        public string DataPath {
            [MethodImpl(MethodImplOptions.NoInlining)] get;
        }

        public string Name {
            [MethodImpl(MethodImplOptions.NoInlining)] get;
        }

        public string PreferencesPath {
            [MethodImpl(MethodImplOptions.NoInlining)] get;
        }

        public string ProfilePath {
            [MethodImpl(MethodImplOptions.NoInlining)] get;
        }

        public string SignaturesPath {
            [MethodImpl(MethodImplOptions.NoInlining)] get;
        }
    }
}
