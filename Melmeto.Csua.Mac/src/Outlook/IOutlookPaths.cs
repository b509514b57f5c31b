using System.Runtime.CompilerServices;

namespace Melmeto.Csua.Mac.Outlook
{
    /// <summary>
    /// Locations of Outlook's preferences and profiles.
    /// </summary>
    interface IOutlookPaths
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetOutlookPreferencesPath();

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetOutlookProfilesPath();

        /// <summary>
        /// Each profile's folder; none when Outlook has no profiles folder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        System.Collections.Generic.IReadOnlyCollection<string> GetProfilePaths();
    }
}
