/*
 * Runs one signature update pass. It gathers addresses from the Outlook profiles, Outlook Hx
 * accounts and Apple Mail accounts, downloads signatures for all of them in one batch, then writes
 * signatures and settings into each enabled client. The writers and the final wait calculation
 * read the download results back from the same address objects, so the download must finish before
 * any of them run. The returned wait tells the caller when to run the next pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Mail;
using Melmeto.Csua.Mac.Configuration;
using Melmeto.Csua.Mac.Download;
using Melmeto.Csua.Mac.MacMail;
using Melmeto.Csua.Mac.Outlook;
using Melmeto.Csua.Mac.Properties;
using Microsoft.Extensions.Logging;

namespace Melmeto.Csua.Mac
{
    /// <summary>
    /// Downloads signatures for the addresses found in the Outlook and Apple Mail accounts and
    /// writes them and the client settings into each client.
    /// </summary>
    internal sealed class SignatureUpdater : ISignatureUpdater
    {
        /// <summary>
        /// One hour, used as the fallback expiry.
        /// </summary>
        public static readonly TimeSpan DefaultExpiry = TimeSpan.FromHours(1);

        private readonly ClientOptions _clients;
        private readonly ISignatureDownloader _downloader;
        private readonly ILogger<SignatureUpdater> _logger;
        private readonly IMacMailAccountLoader _macMailAccountLoader;
        private readonly IMacMailSettingsWriter _macMailSettingsWriter;
        private readonly IMacMailSignatureWriter _macMailSignatureWriter;
        private readonly IOutlookHxAccountLoader _outlookHxAccountLoader;
        private readonly IOutlookProfileLoader _outlookProfileLoader;
        private readonly IOutlookSettingsWriter _outlookSettingsWriter;
        private readonly IOutlookSignatureWriter _outlookSignatureWriter;
        private readonly ITime _time;

        public SignatureUpdater(ILogger<SignatureUpdater> logger, ITime time, ClientOptions clients, ISignatureDownloader downloader, IOutlookProfileLoader outlookProfileLoader, IOutlookHxAccountLoader outlookHxAccountLoader, IOutlookSignatureWriter outlookSignatureWriter, IOutlookSettingsWriter outlookSettingsWriter, IMacMailAccountLoader macMailAccountLoader, IMacMailSignatureWriter macMailSignatureWriter, IMacMailSettingsWriter macMailSettingsWriter)
        {
            _logger = logger;
            _time = time;
            _clients = clients;
            _downloader = downloader;
            _outlookProfileLoader = outlookProfileLoader;
            _outlookHxAccountLoader = outlookHxAccountLoader;
            _outlookSignatureWriter = outlookSignatureWriter;
            _outlookSettingsWriter = outlookSettingsWriter;
            _macMailAccountLoader = macMailAccountLoader;
            _macMailSignatureWriter = macMailSignatureWriter;
            _macMailSettingsWriter = macMailSettingsWriter;
        }

        /// <summary>
        /// One pass over the clients that the options switch on; the next wait is the shortest
        /// update frequency (minutes) that the service sent, else DefaultExpiry.
        /// </summary>
        public async Task<TimeSpan> UpdateSignaturesAsync(CancellationToken cancel)
        {
            // A client that is switched off keeps these empty defaults, so it adds no addresses
            // and gets nothing written.
            IReadOnlyCollection<OutlookProfile> profiles = Array.Empty<OutlookProfile>();
            IReadOnlyCollection<OutlookHxAccount> hxAccounts = Array.Empty<OutlookHxAccount>();
            IReadOnlyCollection<MacMailAccount> macMailAccounts = Array.Empty<MacMailAccount>();

            if (_clients.Outlook)
            {
                profiles = await _outlookProfileLoader.LoadOutlookProfilesAsync(cancel).ConfigureAwait(false);
                _logger.LogInformation(Resources.OutlookAccountsFound, profiles.Sum(profile => profile.Accounts.Count));
                // Hx accounts are loaded only when Outlook is enabled. Every profile's writers
                // below receive the same hx accounts.
                hxAccounts = _outlookHxAccountLoader.GetAccounts();
            }

            if (_clients.Mail)
            {
                macMailAccounts = _macMailAccountLoader.GetAccounts();
                _logger.LogInformation(Resources.MailAccountsFound, macMailAccounts.Count);
            }

            // Addresses are not de-duplicated: an address present in two clients stays as two
            // separate objects, each with its own download result.
            var addresses = profiles.SelectMany(profile => profile.Accounts).Cast<MailClientAddress>()
                .Concat(hxAccounts)
                .Concat(macMailAccounts.Select(account => account.EmailAddress))
                .ToList();

            // The download runs even when the list is empty.
            await _downloader.DownloadSignaturesAsync(addresses, cancel).ConfigureAwait(false);

            // When Outlook is off, profiles is empty and this loop does nothing.
            foreach (var profile in profiles)
            {
                await _outlookSignatureWriter.WriteSignaturesAsync(profile, hxAccounts, cancel).ConfigureAwait(false);
                await _outlookSettingsWriter.WriteSettingsAsync(profile, hxAccounts, cancel).ConfigureAwait(false);
            }

            if (_clients.Mail)
            {
                await _macMailSignatureWriter.WriteSignaturesAsync(macMailAccounts, cancel).ConfigureAwait(false);
                await _macMailSettingsWriter.WriteSettingsAsync(macMailAccounts, cancel).ConfigureAwait(false);
            }

            // For example, frequencies of 30, 0, none and 15 minutes: the filter drops 0 and the
            // missing value, and Min picks 15. An address whose download did not succeed
            // contributes no value.
            var updateFrequency = addresses
                .Select(address => address.TryGetDownloadResult(out var result) ? result.Settings?.UpdateFrequency : null)
                .Where(minutes => minutes > 0)
                .Min();

            // Min over nullable ints gives null when nothing passes the filter, so the wait falls
            // back to one hour.
            return updateFrequency is int minutesUntilUpdate ? TimeSpan.FromMinutes(minutesUntilUpdate) : DefaultExpiry;
        }
    }
}
