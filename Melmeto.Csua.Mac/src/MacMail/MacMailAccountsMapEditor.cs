using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Melmeto.Csua.Mac.MacMail
{
    using PropertyList;

    /// <summary>
    /// Edits the accountsMap property list, which links accounts to signature ids.
    /// </summary>
    internal sealed class MacMailAccountsMapEditor : IMacMailAccountsMapEditor
    {
        private readonly IPListEditor _plistEditor;

        public MacMailAccountsMapEditor(IPListEditor plistEditor)
        {
            _plistEditor = plistEditor;
        }

        public void AddSignature(PList accountsMap, MacMailAccount account, Guid signatureId)
        {
            // Picks dicts under accountsMap that have key children and whose Id is absent or
            // equals the account id, then appends a key and name dict for the signature under the
            // entry for that account.
            _plistEditor.Edit(accountsMap, file =>
            {
                var id = account.Id;

                file.XPathSelectElements("//key[string()='accountsMap']/following-sibling::dict[1]/dict")
                    .SelectMany(_ => _.XPathSelectElements("key[string()]/following-sibling::dict[1]"))
                    .Where(_ => _.XPathSelectElements("key").Count() != 0)
                    .Where(_ => _.Id() is null || _.Id() == id)
                    .SelectMany(_ => _.XPathSelectElements($"key[string()='{id}']/following-sibling::dict[1]"))
                    .ForEach(_ =>
                        _.Add
                        (
                            new XElement("key", signatureId.ToString()),
                            new XElement("dict",
                                new XElement("key", "name"),
                                new XElement("string", account.EmailAddress.Address)
                            )
                        ));
            });
        }

        /// <summary>
        /// Removes every key element equal to the signature id, or whose text contains that id
        /// inside a key[string="…")] fragment, with the value after it.
        /// </summary>
        public void RemoveSignature(PList accountsMap, Guid signatureId)
        {
            _plistEditor.Edit(accountsMap, file =>
            {
                var keyString = from element in file.Descendants()
                    where element.Name == "key" && (element.Value == signatureId.ToString()
                                                    || element.Value.IndexOf("key[string=\"" + signatureId + ")]",
                                                        StringComparison.Ordinal) >= 0)
                    select element;

                // The query is copied to a list first because removing elements during a live
                // Descendants enumeration breaks it.
                foreach (var item in keyString.ToList())
                {
                    item.ElementsAfterSelf().FirstOrDefault()?.Remove();
                    item.Remove();
                }
            });
        }

        public PList Load(string path) => _plistEditor.ReadOrCreate(path, PListFormat.Xml);

        public void Save(PList accountsMap, string path)
        {
            accountsMap.Save(path);
        }
    }
}
