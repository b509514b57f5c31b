/*
 * Updates Apple Mail's binary preferences list once signatures are written. It sets whether
 * signatures go above quoted text. In the SignaturesSelected dict, it maps each account id to the
 * written signature whose template the download settings name as the default for new messages.
 * Accounts with no download result, no written signatures or no such default are skipped, so this
 * must run after the signature writer has filled WrittenSignatures. The work is synchronous, and
 * the list is saved once at the end.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Melmeto.Csua.Mac.Properties;
using Melmeto.Csua.Mac.Configuration;
using Microsoft.Extensions.Logging;

namespace Melmeto.Csua.Mac.MacMail
{
    using PropertyList;

    /// <summary>
    /// Holds the dependencies used to write Apple Mail settings under the configured options.
    /// </summary>
    internal sealed class MacMailSettingsWriter : IMacMailSettingsWriter
    {
        private readonly IMacMailPaths _macMailPaths;
        private readonly IPListEditor _pListEditor;
        private readonly MacMailOptions _macMailOptions;
        private readonly ILogger<MacMailSettingsWriter> _logger;

        public MacMailSettingsWriter(IPListEditor pListEditor, IMacMailPaths macMailPaths,
            ILogger<MacMailSettingsWriter> logger, MacMailOptions macMailOptions)
        {
            _macMailPaths = macMailPaths;
            _logger = logger;
            _pListEditor = pListEditor;
            _macMailOptions = macMailOptions;
        }

        /// <summary>
        /// Writes where Mail places signatures and, for each account with written signatures, the
        /// one the settings name as default for new messages into Mail's preferences.
        /// </summary>
        public Task WriteSettingsAsync(IReadOnlyCollection<MacMailAccount> accounts, CancellationToken cancel)
        {
            var path = _macMailPaths.GetPreferencesPlistFile();
            var preferences = _pListEditor.ReadOrCreate(path, PListFormat.Binary);

            _pListEditor.Edit(preferences, document =>
            {
                // The root must hold a dict; if the document has no dict under its root, this line
                // throws.
                var root = document.Root!.Element("dict")!;
                // Property list booleans are empty true or false elements, so only the element
                // name carries the value.
                SetValue(root, "SignaturePlacedAboveQuotedText", new XElement(_macMailOptions.SetSignatureAboveQuotedText ? "true" : "false"));
                // An existing SignaturesSelected dict is reused. Otherwise an empty one is added,
                // and SetValue returns it so the loop can fill it.
                var selected = root.ValueOf("SignaturesSelected") ?? SetValue(root, "SignaturesSelected", new XElement("dict"));

                foreach (var account in accounts)
                {
                    if (!account.EmailAddress.TryGetDownloadResult(out var response) || account.EmailAddress.WrittenSignatures is null
                        || response.Settings?.DefaultNew is null)
                    {
                        continue;
                    }

                    var address = account.EmailAddress.Address.Address;
                    // The default is the first written signature made from the template that
                    // DefaultNew names; if there is none, a warning is logged below.
                    var signature = account.EmailAddress.WrittenSignatures
                        .FirstOrDefault(written => written.Metadata.TemplateId == response.Settings.DefaultNew);

                    if (signature is null)
                    {
                        _logger.LogWarning(Resources.NoDefaultSignatureAppleMail, address);
                        continue;
                    }

                    _logger.LogInformation(Resources.SettingDefaultSignatureAppleMail, address);
                    // An existing selection for this account id is replaced, not duplicated.
                    SetValue(selected, account.Id, new XElement("string", signature.Id.ToString()));
                }
            });

            preferences.Save(path);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Sets the dict's key to the value, replacing the value it had.
        /// </summary>
        private static XElement SetValue(XElement dict, string key, XElement value)
        {
            if (dict.Elements("key").FirstOrDefault(element => element.Value == key) is { } existing)
            {
                // The element right after the key is its value; First throws if the key is the
                // last element of the dict.
                existing.ElementsAfterSelf().First().ReplaceWith(value);
            }
            else
            {
                dict.Add(new XElement("key", key), value);
            }

            return value;
        }
    }
}
