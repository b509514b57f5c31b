/*
 * Declares loading and saving OutlookProfilePreferences at a path, synchronously.
 */
namespace Melmeto.Csua.Mac.Outlook
{
    public interface IOutlookProfilePreferencesEditor
    {
        OutlookProfilePreferences LoadPreferences(string path);

        void SavePreferences(string path, OutlookProfilePreferences preferences);
    }
}
