using System.Runtime.CompilerServices;

namespace Melmeto.Csua.Mac.Outlook
{
    /// <summary>
    /// Loads and saves Outlook profile preferences at a given path.
    /// </summary>
    public interface IOutlookProfilePreferencesEditor
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        OutlookProfilePreferences LoadPreferences(string path);

        [MethodImpl(MethodImplOptions.NoInlining)]
        void SavePreferences(string path, OutlookProfilePreferences preferences);
    }
}
