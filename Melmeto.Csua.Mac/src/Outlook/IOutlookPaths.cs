namespace Melmeto.Csua.Mac.Outlook
{
    /// <summary>
    /// Locations of Outlook's preferences and profiles.
    /// </summary>
    interface IOutlookPaths
    {
        string GetOutlookPreferencesPath();

        string GetOutlookProfilesPath();

        /// <summary>
        /// Each profile's folder; none when Outlook has no profiles folder.
        /// </summary>
        System.Collections.Generic.IReadOnlyCollection<string> GetProfilePaths();
    }
}
