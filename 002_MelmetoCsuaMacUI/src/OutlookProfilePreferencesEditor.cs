using System.Text.RegularExpressions;
using Melmeto.Csua.Mac.Outlook;
using Foundation;

namespace Melmeto.Csua.Mac.UI
{
    internal sealed partial class OutlookProfilePreferencesEditor : IOutlookProfilePreferencesEditor
    {
        private const string DefaultDataSourceSpec = "Outlook Main Data Store";
        /// <summary>
        /// Dictionary holding default signatures; its NewMessage and RepliesOrForwards entries use
        /// the suffixed key form.
        /// </summary>
        private const string DefaultSignaturesKey = "DefaultSignatures";
        private const string KeySuffix = "_ActiveSyncExchange_HxS";
        private const string NewMessageKey = "NewMessage";
        private const string RepliesOrForwardsKey = "RepliesOrForwards";

        /// <summary>
        /// Matches plist keys of the form *.&lt;guid&gt;:...NewMessage or RepliesOrForwards with
        /// the HxS suffix; group 1 captures the GUID.
        /// </summary>
        private static readonly Regex KeyRegex =
            new Regex(
                @"(?i)<key>\*\.([a-z0-9]{8}-[a-z0-9]{4}-[a-z0-9]{4}-[a-z0-9]{4}-[a-z0-9]{12}):(?:\w+\.)*"
                + "(?:" + NewMessageKey + "|" + RepliesOrForwardsKey + ")" + KeySuffix + @"</key>");

        private readonly IArchiver _archiver;

        public OutlookProfilePreferencesEditor(IArchiver archiver)
        {
            _archiver = archiver;
        }

        public void SavePreferences(string path, OutlookProfilePreferences preferences)
        {
            UpdatePreferences(path, preferences);
        }

        public OutlookProfilePreferences LoadPreferences(string path) => throw new System.NotImplementedException();

        private void UpdatePreferences(string path, OutlookProfilePreferences preferences) => throw new System.NotImplementedException();
    }
}
