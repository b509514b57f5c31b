/*
 * Maintains Apple Mail's AllSignatures property list. AddSignature appends a keyed dict that
 * describes one signature, RemoveSignature deletes every key equal to a signature id together with
 * its value, and GetSignatureName reads back the Name stored under an id. Each edit runs inside
 * IPListEditor.Edit on a loaded PList, and nothing reaches disk until Save is called with a path;
 * the signature writer does that after all its changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Melmeto.Csua.Mac.MacMail
{
    using PropertyList;

    /// <summary>
    /// Edits the AllSignatures property list, with one keyed dict per signature.
    /// </summary>
    internal sealed class MacMailAllSignaturesEditor : IMacMailAllSignaturesEditor
    {
        private readonly IPListEditor _plistEditor;

        public MacMailAllSignaturesEditor(IPListEditor plistEditor)
        {
            _plistEditor = plistEditor;
        }

        public void AddSignature(PList allSignatures, MacMailSignature signature)
        {
            _plistEditor.Edit(allSignatures, k =>
            {
                // The signature id becomes the text of the entry's key, and the attachments become
                // an array of FileName, RelativePath and Data dicts. The four metadata flags come
                // from the unpacked metadata.
                signature.UnpackSignature(out var signatureId, out var name, out var attachments, out var metadata);

                // The entry is added only when no string element matches the signature name after
                // ToUpperSafe, so a second add with the same name makes no change. Attachment data
                // is stored as Base64, and the metadata flags are stored as boolean strings.
                k.Root.AddIfAbsent(k.Key(signatureId.ToString()),
                    new XElement(k.Dict(
                        (k.Key(nameof(signature.Name)), new XElement(k.Value(signature.Name))),
                        (k.Key("Attachments"), new XElement(k.ArrayOf(k.Dicts(attachments.Select(_ =>
                            (("FileName", new XElement(k.Value(_.Name))),
                                ("RelativePath", new XElement(k.Value(_.RelativePath))),
                                ("Data", new XElement(k.Value(Convert.ToBase64String(_.Data)))))
                        ))))),
                        (k.Key(nameof(signature.Id)), new XElement(k.Value(signature.Id.ToString()))),
                        (k.Key(nameof(signature.Html)), new XElement(k.Value(signature.Html))),
                        (k.Key(nameof(signature.Metadata)),
                            new XElement(k.Dict
                            (
                                ((nameof(metadata.IncludeForReply), new XElement(k.Value(
                                    metadata.IncludeForReply
                                        .AsBooleanString()))),
                                    (nameof(metadata.DefaultForReply),
                                        new XElement(k.Value(metadata.DefaultForReply.AsBooleanString()))),
                                    (nameof(metadata.IncludeForNew),
                                        new XElement(k.Value(metadata.IncludeForNew.AsBooleanString()))),
                                    (nameof(metadata.DefaultForNew),
                                        new XElement(k.Value(metadata.DefaultForNew.AsBooleanString())))
                            )))))),
                    s => s.Name.LocalName == "string"
                         && s.Value == signature.Name.ToUpperSafe());
            });
        }

        public void RemoveSignature(PList allSignatures, Guid signatureId)
        {
            _plistEditor.Edit(allSignatures, file =>
            {
                // The key element is removed with the value dict after it.
                var allSignaturesDictKeyString = from element in file.Descendants()
                    where element.Name == "key" && element.Value == signatureId.ToString()
                    select element;

                // The matches are copied to a list first, because removing elements while
                // Descendants is still being enumerated breaks the enumeration.
                foreach (var item in allSignaturesDictKeyString.ToList())
                {
                    // The value is removed before its key, because a key that is already detached
                    // has no following siblings to find.
                    item.ElementsAfterSelf().FirstOrDefault()?.Remove();
                    item.Remove();
                }
            });
        }

        /// <summary>
        /// Takes the first key anywhere in the document whose text equals the id, then the element
        /// right after it, then that element's Name value; any missing step gives null.
        /// </summary>
        public string GetSignatureName(PList allSignatures, Guid signatureId)
            => allSignatures.Document.Descendants("key")
                .FirstOrDefault(key => key.Value == signatureId.ToString())
                ?.ElementsAfterSelf().FirstOrDefault()?.ValueOf(nameof(MacMailSignature.Name))?.Value;

        public PList Load(string path) => _plistEditor.ReadOrCreate(path, PListFormat.Xml);

        public void Save(PList allSignatures, string path)
        {
            allSignatures.Save(path);
        }
    }
}
