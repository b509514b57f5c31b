/*
 * Finds the mail addresses of Outlook's Hx accounts and turns each distinct one into an account.
 * It scans every key and string in Outlook's preferences property list for names of the form
 * address_Kind_HxS. The regex is built once in the static constructor and shared by all instances.
 * The paths provider supplies the preferences location and the property list editor parses it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;
using Melmeto.Csua.Mac.PropertyList;
using Melmeto.Csua.Mac.PropertyList.Hierarchical;
using Microsoft.Extensions.Logging;
using static System.IO.Path;

namespace Melmeto.Csua.Mac.Outlook {
    internal sealed class OutlookHxAccountLoader : IOutlookHxAccountLoader {
        private static readonly Regex KeyRegex;
        private readonly ILogger<OutlookHxAccountLoader> _logger;
        private readonly IOutlookPaths _paths;
        private readonly IPListEditor _pListEditor;

        public OutlookHxAccountLoader(ILogger<OutlookHxAccountLoader> logger, IOutlookPaths paths,
                                      IPListEditor pListEditor) {
            _logger = logger;
            _paths = paths;
            _pListEditor = pListEditor;
        }

        static OutlookHxAccountLoader() {
            KeyRegex = new Regex(@"^(?<address>[^\s@]+@[^\s@]+?)_(?:ActiveSyncExchange|Imap|Pop|O365)_HxS$",
                RegexOptions.Compiled | RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// One account per Hx account address named in Outlook's preferences; none when there are
        /// no preferences.
        /// </summary>
        public IReadOnlyCollection<OutlookHxAccount> GetAccounts() {
            var preferencesPath = _paths.GetOutlookPreferencesPath();

            if (!File.Exists(preferencesPath)) {
                return Array.Empty<OutlookHxAccount>();
            }

            // Distinct ignores case, so one address listed under two kinds (Imap and O365, say)
            // yields a single account. new MailAddress can throw FormatException for captured text
            // it rejects, and nothing here catches it.
            var accounts = _pListEditor.Read(preferencesPath).Document.KeysAndStrings()
                .Select(text => KeyRegex.Match(text))
                .Where(match => match.Success)
                .Select(match => match.Groups["address"].Value)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .Select(address => new OutlookHxAccount { Address = new MailAddress(address) })
                .ToList();

            _logger.LogInformation(Melmeto.Csua.Mac.Properties.Resources.OutlookHxAccountsFound, accounts.Count);
            return accounts;
        }
    }
}
