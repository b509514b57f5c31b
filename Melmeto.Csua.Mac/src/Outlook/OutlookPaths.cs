/*
 * Builds the Mac Outlook locations under the user's home folder: the app's sandboxed preferences
 * list, the profiles folder in the Office group container, and the folders of the profiles found
 * there.
 */
using Microsoft.Extensions.Logging;
using static System.Environment;
using static System.IO.Path;
using static System.Runtime.InteropServices.RuntimeInformation;

namespace Melmeto.Csua.Mac.Outlook {
    internal sealed class OutlookPaths : IOutlookPaths {
        public OutlookPaths() {
            // An unset HOME yields an empty string, so every path becomes relative to the current
            // working directory.
            _home = GetEnvironmentVariable("HOME") ?? string.Empty;
        }

        private readonly string _home;

        /// <summary>
        /// Outlook's own preferences, where its Hx accounts are listed.
        /// </summary>
        public string GetOutlookPreferencesPath()
            => Combine(_home, "Library", "Containers", "com.microsoft.Outlook", "Data", "Library", "Preferences",
                "com.microsoft.Outlook.plist");

        public string GetOutlookProfilesPath()
            => Combine(_home, "Library", "Group Containers", "UBF8T346G9.Office", "Outlook", "Outlook 15 Profiles");

        /// <summary>
        /// A missing profiles folder gives an empty list instead of an exception; only immediate
        /// subfolders are returned, not nested ones.
        /// </summary>
        public System.Collections.Generic.IReadOnlyCollection<string> GetProfilePaths()
            => System.IO.Directory.Exists(GetOutlookProfilesPath())
                ? System.IO.Directory.GetDirectories(GetOutlookProfilesPath())
                : System.Array.Empty<string>();
    }
}
