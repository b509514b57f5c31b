/*
 * Both default-signature choices are filled in from one rule: a default names a template, and the
 * record id of the written signature whose metadata carries that template id becomes the stored
 * default. WriteSettingsAsync runs the database accounts, then the Hx accounts. For each database
 * account with downloaded settings, the account's own file is loaded, changed and saved. For the
 * Hx accounts, the profile's preferences are loaded once, given one entry per account address, and
 * saved once at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Melmeto.Csua.Mac.Properties;
using System.Net.Mail;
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

        public OutlookSettingsWriter(ITime time, IOutlookProfilePreferencesEditor preferencesEditor,
                                     ILogger<OutlookSettingsWriter> logger) {
            _time = time;
            _preferencesEditor = preferencesEditor;
            _logger = logger;
        }

        /// <summary>
        /// Both passes run synchronously, so all files are already written when the completed task
        /// is returned.
        /// </summary>
        public Task WriteSettingsAsync(OutlookProfile profile, IReadOnlyCollection<OutlookHxAccount> hxAccounts,
                                       CancellationToken cancel) {
            WriteDefaults(profile, profile.Accounts);
            WriteDefaults(profile, hxAccounts);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Sets a default to the record id of the written signature made from the template that
        /// the settings name; nothing when they name none.
        /// </summary>
        private void SetDefault(IReadOnlyCollection<OutlookSignature> written, Guid? templateId, string address,
                                string settingMessage, string missingMessage, Action<int> set) {
            // No template named means no default is wanted, so the stored value is left as it is
            // and nothing is logged.
            if (templateId is null) {
                return;
            }

            // For Hx accounts, written is null when nothing was written for this profile; the
            // null-conditional then yields null and the warning branch runs. If template G is
            // named and written holds a signature made from G with record id 7, set(7) is called,
            // and the first match wins if several share G.
            if (written?.FirstOrDefault(signature => signature.Metadata.TemplateId == templateId) is { } signature) {
                _logger.LogInformation(settingMessage, address);
                set(signature.RecordId);
            }
            else {
                // The template is named but none of the written signatures came from it, so the
                // default stays unchanged.
                _logger.LogWarning(missingMessage, address);
            }
        }

        /// <summary>
        /// Applies the settings for a single mail account.
        /// </summary>
        private void WriteDefaults(OutlookProfile profile, OutlookMailAccount account, SignatureOutlookSettings settings) {
            // The constructor reads the file at once, from the account's relative path under the
            // profile's data folder.
            var accountFile = new OutlookMailAccountFile(Path.Combine(profile.DataPath, account.RelativePath), _time);
            var address = account.Address.Address;
            SetDefault(account.WrittenSignatures, settings.DefaultNew, address, Resources.SettingDefaultNewOutlook,
                Resources.NoDefaultNewOutlook, recordId => accountFile.DefaultNew = recordId);
            SetDefault(account.WrittenSignatures, settings.DefaultReply, address, Resources.SettingDefaultReplyOutlook,
                Resources.NoDefaultReplyOutlook, recordId => accountFile.DefaultReply = recordId);

            // Save runs even if neither setter was called, so the file is rewritten with its
            // version raised by one either way.
            accountFile.Save();
        }

        /// <summary>
        /// Handles the database accounts of a profile, one account at a time.
        /// </summary>
        private void WriteDefaults(OutlookProfile profile, IReadOnlyCollection<OutlookMailAccount> mailAccounts) {
            foreach (var account in mailAccounts) {
                // Accounts without a download result or without settings are skipped, and their
                // files are never opened.
                if (account.TryGetDownloadResult(out var response) && response.Settings is not null) {
                    WriteDefaults(profile, account, response.Settings);
                }
            }
        }

        /// <summary>
        /// Accounts of the other kind take their own overload because they track written signatures
        /// per profile.
        /// </summary>
        private void WriteDefaults(OutlookProfile profile, IReadOnlyCollection<OutlookHxAccount> hxAccounts) {
            // Filtering first means the preferences file is neither read nor rewritten when no Hx
            // account has settings.
            var updated = hxAccounts.Where(account => account.TryGetDownloadResult(out var response) && response.Settings is not null).ToList();

            if (updated.Count == 0) {
                return;
            }

            // One load and one save cover all Hx accounts in this profile.
            var preferences = _preferencesEditor.LoadPreferences(profile.PreferencesPath);

            foreach (var account in updated) {
                // The filter above already established that this succeeds with non-null settings.
                account.TryGetDownloadResult(out var response);
                var settings = response.Settings;
                // Written signatures are kept per profile, so an account that appears here but had
                // nothing written for this profile gets null.
                var written = account.WrittenSignatures.TryGetValue(profile, out var signatures) ? signatures : null;
                var address = account.Address.Address;

                // The entry is stored before the setters run, so the lambdas change the object the
                // preferences hold. An account whose defaults both go unset still gets a saved,
                // empty entry.
                if (!preferences.DefaultSignatures.TryGetValue(account.Address, out var defaults)) {
                    defaults = preferences.DefaultSignatures[account.Address] = new OutlookDefaultSignatures();
                }

                SetDefault(written, settings.DefaultNew, address, Resources.SettingDefaultNewOutlookHx,
                    Resources.NoDefaultNewOutlookHx, recordId => defaults.NewMessage = recordId);
                SetDefault(written, settings.DefaultReply, address, Resources.SettingDefaultReplyOutlookHx,
                    Resources.NoDefaultReplyOutlookHx, recordId => defaults.RepliesOrForwards = recordId);
            }

            _preferencesEditor.SavePreferences(profile.PreferencesPath, preferences);
        }
    }
}
