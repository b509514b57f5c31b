using System.Collections.Generic;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using Melmeto.Csua.Mac.Download;
using Microsoft.Extensions.Logging;

namespace Melmeto.Csua.Mac.Outlook {
    /// <summary>
    /// Writes each account's default signatures for new messages and replies into the profile
    /// preferences.
    /// </summary>
    internal sealed class OutlookSettingsWriter : IOutlookSettingsWriter {
        private readonly ILogger<OutlookSettingsWriter> _logger;
        private readonly IOutlookProfilePreferencesEditor _preferencesEditor;
        private readonly ITime _time;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OutlookSettingsWriter(ITime time, IOutlookProfilePreferencesEditor preferencesEditor,
                                     ILogger<OutlookSettingsWriter> logger) {
        }

        /// <summary>
        /// Applies the settings for a single mail account.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteDefaults(OutlookProfile profile, OutlookMailAccount account, SignatureOutlookSettings settings) {
        }

        /// <summary>
        /// Handles the database accounts of a profile, one account at a time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteDefaults(OutlookProfile profile, IReadOnlyCollection<OutlookMailAccount> mailAccounts) {
        }

        /// <summary>
        /// Accounts of the other kind take their own overload because they track written signatures
        /// per profile.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteDefaults(OutlookProfile profile, IReadOnlyCollection<OutlookHxAccount> hxAccounts) {
        }
    
        public System.Threading.Tasks.Task WriteSettingsAsync(OutlookProfile profile, IReadOnlyCollection<OutlookHxAccount> hxAccounts, System.Threading.CancellationToken cancel) => throw new System.NotImplementedException();

}
}
