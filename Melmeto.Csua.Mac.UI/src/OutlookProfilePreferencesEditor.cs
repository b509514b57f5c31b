/*
 * Reads and writes the default signature choices kept in an Outlook preferences property list.
 * LoadPreferences walks the DefaultSignatures dictionary, keeps the keys that match KeyRegex, and
 * decodes each entry's base64 archived ECRecordUID into a record id per account and message kind.
 * SavePreferences goes through UpdatePreferences, which edits the same dictionary in place through
 * SetEntry. The archiver and the plist editor serve both paths, and new keys are built so that
 * KeyRegex matches them on the next load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Melmeto.Csua.Mac.Outlook;
using Melmeto.Csua.Mac.PropertyList;
using Foundation;

namespace Melmeto.Csua.Mac.UI
{
    internal sealed partial class OutlookProfilePreferencesEditor : IOutlookProfilePreferencesEditor
    {
        /// <summary>
        /// This spec is stored only in records that SetEntry creates; existing records keep their
        /// decoded spec.
        /// </summary>
        private const string DefaultDataSourceSpec = "Outlook Main Data Store";
        private const string DefaultSignaturesKey = "DefaultSignatures";
        private const string KeySuffix = "_ActiveSyncExchange_HxS";
        private const string NewMessageKey = "NewMessage";
        private const string RepliesOrForwardsKey = "RepliesOrForwards";

        /// <summary>
        /// The pattern is tested against the element's XML text, so it includes the key tags. It
        /// matches, for example,
        /// "&lt;key&gt;*.0a1b2c3d-0000-1111-2222-333344445555:NewMessage_ActiveSyncExchange_HxS&lt;/key&gt;",
        /// and the (?i) flag also lets upper-case hex digits through.
        /// </summary>
        private static readonly Regex KeyRegex =
            new Regex(
                @"(?i)<key>\*\.([a-z0-9]{8}-[a-z0-9]{4}-[a-z0-9]{4}-[a-z0-9]{4}-[a-z0-9]{12}):(?:\w+\.)*"
                + "(?:" + NewMessageKey + "|" + RepliesOrForwardsKey + ")" + KeySuffix + @"</key>");

        private const string AccountKey = "Account";
        private const string RecordIdKey = "RecordId";

        private readonly IArchiver _archiver;
        private readonly IPListEditor _pListEditor;

        public OutlookProfilePreferencesEditor(IArchiver archiver, IPListEditor pListEditor)
        {
            _archiver = archiver;
            _pListEditor = pListEditor;
        }

        public void SavePreferences(string path, OutlookProfilePreferences preferences)
        {
            UpdatePreferences(path, preferences);
        }

        /// <summary>
        /// The default signatures that the preferences hold: each entry of the DefaultSignatures
        /// dictionary whose key matches KeyRegex names its account and an archived record id.
        /// </summary>
        public OutlookProfilePreferences LoadPreferences(string path)
        {
            var preferences = new OutlookProfilePreferences();

            // A missing file yields empty preferences rather than an error.
            if (!File.Exists(path))
            {
                return preferences;
            }

            foreach (var (key, entry) in DefaultSignatureEntries(GetDefaultSignatures(_pListEditor.Read(path).Document)))
            {
                // MailAddress throws if the Account string is not a valid address.
                var address = new MailAddress(entry.ValueOf(AccountKey).Value);
                var recordUid = ReadRecordUid(entry);

                if (!preferences.DefaultSignatures.TryGetValue(address, out var defaults))
                {
                    defaults = preferences.DefaultSignatures[address] = new OutlookDefaultSignatures();
                }

                // KeyRegex admits only two kinds, so any key that does not end in NewMessage is a
                // RepliesOrForwards key. When two keys of the same kind exist for one address, the
                // later one wins.
                if (key.Value.EndsWith(NewMessageKey + KeySuffix, StringComparison.Ordinal))
                {
                    defaults.NewMessage = recordUid.RecordId;
                }
                else
                {
                    defaults.RepliesOrForwards = recordUid.RecordId;
                }
            }

            return preferences;
        }

        /// <summary>
        /// Writes the default signature entries of the accounts in the preferences, keeping the
        /// rest of the file, in the file's own format; a missing file is created as XML.
        /// </summary>
        private void UpdatePreferences(string path, OutlookProfilePreferences preferences)
        {
            // A missing file is created in XML format; an existing file keeps its format.
            var plist = _pListEditor.ReadOrCreate(path, PListFormat.Xml);

            _pListEditor.Edit(plist, document =>
            {
                var root = document.Root!.Element("dict")!;
                var defaultSignatures = GetDefaultSignatures(document);

                // Without this, a file that lacks DefaultSignatures would get no entries at all.
                if (defaultSignatures is null)
                {
                    defaultSignatures = new XElement("dict");
                    // Plist dictionaries pair each key with the element that follows it, so the
                    // key and its value are added side by side.
                    root.Add(new XElement("key", DefaultSignaturesKey), defaultSignatures);
                }

                foreach (var (address, defaults) in preferences.DefaultSignatures)
                {
                    // Entries are matched to the address by their Account string, ignoring case,
                    // and not by the id inside the key.
                    var entries = DefaultSignatureEntries(defaultSignatures)
                        .Where(item => string.Equals(item.Entry.ValueOf(AccountKey)?.Value, address.Address,
                            StringComparison.OrdinalIgnoreCase))
                        .ToList();

                    SetEntry(defaultSignatures, entries, address, NewMessageKey, defaults.NewMessage);
                    SetEntry(defaultSignatures, entries, address, RepliesOrForwardsKey, defaults.RepliesOrForwards);
                }
            });

            // The save happens after Edit returns, so edits made in the callback are written in
            // one step.
            plist.Save(path);
        }

        /// <summary>
        /// The address's entries of the kind keep their keys and get only a changed record id
        /// written again; a new entry is added only where the address has none of the kind.
        /// </summary>
        private void SetEntry(XElement defaultSignatures, IReadOnlyCollection<(XElement Key, XElement Entry)> entries,
            MailAddress address, string kind, long? recordId)
        {
            // A null record id leaves all of this kind's entries for the address untouched.
            if (recordId is null)
            {
                return;
            }

            var existing = entries.Where(item => item.Key.Value.EndsWith(kind + KeySuffix, StringComparison.Ordinal)).ToList();

            foreach (var (_, entry) in existing)
            {
                var recordUid = ReadRecordUid(entry);

                // Only a record id that differs is written, so unchanged entries keep their
                // archived bytes.
                if (recordUid.RecordId != recordId)
                {
                    recordUid.RecordId = recordId.Value;
                    entry.ValueOf(RecordIdKey).Value = Convert.ToBase64String(_archiver.ArchiveProperty(recordUid).ToArray());
                }
            }

            // Only an address with no entry of this kind gets a new one.
            if (existing.Count > 0)
            {
                return;
            }

            // The account's id in a new key is the same for the same address.
            var accountId = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(address.Address.ToLowerInvariant())));
            // The MD5 of the lower-cased address gives the 16 bytes a Guid needs, so every
            // spelling of one address maps to the same account id.
            var archived = _archiver.ArchiveProperty(new ECRecordUID { DataSourceSpec = DefaultDataSourceSpec, RecordId = recordId.Value });

            // Guid.ToString gives lower-case hex in 8-4-4-4-12 groups, for example
            // "*.{id}:NewMessage_ActiveSyncExchange_HxS", which KeyRegex matches.
            defaultSignatures.Add(
                new XElement("key", $"*.{accountId}:{kind}{KeySuffix}"),
                new XElement("dict",
                    new XElement("key", AccountKey), new XElement("string", address.Address),
                    new XElement("key", RecordIdKey), new XElement("data", Convert.ToBase64String(archived.ToArray()))));
        }

        /// <summary>
        /// The data element holds base64 archived bytes; invalid base64 throws FormatException.
        /// </summary>
        private ECRecordUID ReadRecordUid(XElement entry)
            => _archiver.UnarchiveProperty<ECRecordUID>(NSData.FromArray(Convert.FromBase64String(entry.ValueOf(RecordIdKey).Value)));

        private static XElement GetDefaultSignatures(XDocument document)
            => document.Root?.Element("dict")?.ValueOf(DefaultSignaturesKey);

        /// <summary>
        /// A null dictionary yields an empty array. Each matching key is paired with its next
        /// sibling element, which is its value.
        /// </summary>
        private static (XElement Key, XElement Entry)[] DefaultSignatureEntries(XElement defaultSignatures)
            => defaultSignatures?.Elements("key")
                   .Where(key => KeyRegex.IsMatch(key.ToString()))
                   .Select(key => (key, key.ElementsAfterSelf().First()))
                   .ToArray()
               ?? Array.Empty<(XElement, XElement)>();
    }
}
