namespace Melmeto.Csua.Mac.MacMail
{
    /// <summary>
    /// Locations of the Apple Mail files.
    /// </summary>
    interface IMacMailPaths
    {
        /// <summary>
        /// Check this before using the paths, because the files may not be readable.
        /// </summary>
        bool HasAccess { get; }
        string GetAccountsDatabasePath();

        string GetPreferencesPlistFile();

        string GetSignaturesDirectory();

        /// <summary>
        /// Every Mail signatures folder on disk, one per Mail data version.
        /// </summary>
        System.Collections.Generic.IReadOnlyCollection<string> GetSignaturePaths();
    }
}
