using System.Runtime.CompilerServices;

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
        bool HasAccess { [MethodImpl(MethodImplOptions.NoInlining)] get; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetAccountsDatabasePath();

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetPreferencesPlistFile();

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetSignaturesDirectory();

        /// <summary>
        /// Every Mail signatures folder on disk, one per Mail data version.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        System.Collections.Generic.IReadOnlyCollection<string> GetSignaturePaths();
    }
}
