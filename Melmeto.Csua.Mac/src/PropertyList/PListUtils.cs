using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using AngleSharp.Html.Parser;
using Melmeto.Csua.Mac.MacMail;

namespace Melmeto.Csua.Mac.PropertyList
{
    /// <summary>
    /// Helper methods for property lists.
    /// </summary>
    internal static class PListUtils
    {
        /// <summary>
        /// The string value that follows the dict's "Id" key, or null.
        /// </summary>
        public static string Id(this XElement dict) => dict.ValueOf("Id")?.Value;

        /// <summary>
        /// The element that follows the dict's key with the given text, or null.
        /// </summary>
        public static XElement ValueOf(this XElement dict, string key)
            => dict.Elements("key").FirstOrDefault(element => element.Value == key)?.ElementsAfterSelf().FirstOrDefault();

        /// <summary>
        /// The list at the path, or a new one holding an empty dict, to be saved in the format given.
        /// </summary>
        public static PList ReadOrCreate(this IPListEditor editor, string path, PListFormat format)
            => System.IO.File.Exists(path)
                ? editor.Read(path)
                : new PList(new XDocument(new XElement("plist", new XAttribute("version", "1.0"), new XElement("dict"))), format, editor);

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items.ToList())
            {
                action(item);
            }
        }

        public static XElement Key(this XDocument document, string key) => new XElement("key", key);

        public static XElement Value(this XDocument document, string value) => new XElement("string", value);

        public static XElement ArrayOf(this XDocument document, IEnumerable<XElement> items) => new XElement("array", items);

        /// <summary>
        /// A dict from key and value element pairs.
        /// </summary>
        public static XElement Dict(this XDocument document, params (XElement Key, XElement Value)[] entries)
            => new XElement("dict", entries.SelectMany(entry => new[] { entry.Key, entry.Value }));

        /// <summary>
        /// A dict from a tuple of (key text, value element) pairs.
        /// </summary>
        public static XElement Dict(this XDocument document, ITuple entries)
            => document.Dict(Enumerable.Range(0, entries.Length)
                .Select(index => (ITuple)entries[index]!)
                .Select(entry => (document.Key((string)entry[0]!), (XElement)entry[1]!))
                .ToArray());

        public static IEnumerable<XElement> Dicts<T>(this XDocument document, IEnumerable<T> entries) where T : ITuple
            => entries.Select(entry => document.Dict(entry));

        /// <summary>
        /// Adds the key and its value into the list's root value (the one element inside plist)
        /// unless an element of the root already matches.
        /// </summary>
        public static void AddIfAbsent(this XElement root, XElement key, XElement value, Func<XElement, bool> exists)
        {
            if (!root.Descendants().Any(exists))
            {
                root.Elements().First().Add(key, value);
            }
        }

        public static string ToUpperSafe(this string value) => value?.ToUpperInvariant();

        public static string AsBooleanString(this bool value) => value ? "true" : "false";

        /// <summary>
        /// The text content of the HTML, one line per block element.
        /// </summary>
        public static string HtmlToText(this string html)
        {
            var document = new HtmlParser().ParseDocument(html ?? string.Empty);

            foreach (var lineBreak in document.QuerySelectorAll("br, p, div, tr, li").ToList())
            {
                lineBreak.Parent?.InsertBefore(document.CreateTextNode("\n"), lineBreak);
            }

            return document.Body?.TextContent.Trim() ?? string.Empty;
        }

        /// <summary>
        /// Splits a signature into the parts its AllSignatures entry holds.
        /// </summary>
        public static void UnpackSignature(this MacMailSignature signature, out Guid signatureId, out string name,
            out IReadOnlyCollection<SignatureAttachmentEntry> attachments, out SignatureFlags metadata)
        {
            signatureId = signature.Id;
            name = signature.Name;
            attachments = (signature.Attachments ?? Array.Empty<Download.RenderedAttachment>())
                .Select(attachment => new SignatureAttachmentEntry(attachment.Name, $"{signature.Id}/{attachment.Name}", attachment.Content))
                .ToList();
            metadata = new SignatureFlags(true, false, true, false);
        }

        /// <summary>
        /// The attachments of every signature entry (a GUID key followed by a dict) in the list.
        /// </summary>
        public static void UnpackAttachments(this PList plist, out Dictionary<Guid, IReadOnlyCollection<SignatureAttachmentEntry>> attachmentsBySignatureId)
        {
            attachmentsBySignatureId = new Dictionary<Guid, IReadOnlyCollection<SignatureAttachmentEntry>>();

            foreach (var key in plist.Document.Descendants("key").ToList())
            {
                if (Guid.TryParse(key.Value, out var signatureId) && key.ElementsAfterSelf().FirstOrDefault() is { Name.LocalName: "dict" } dict)
                {
                    attachmentsBySignatureId[signatureId] = (dict.ValueOf("Attachments")?.Elements("dict") ?? Enumerable.Empty<XElement>())
                        .Select(attachment => new SignatureAttachmentEntry(attachment.ValueOf("FileName")?.Value,
                            attachment.ValueOf("RelativePath")?.Value, Convert.FromBase64String(attachment.ValueOf("Data")?.Value ?? string.Empty)))
                        .ToList();
                }
            }
        }
    }

    /// <summary>
    /// One attachment as an AllSignatures entry lists it.
    /// </summary>
    internal sealed record SignatureAttachmentEntry(string Name, string RelativePath, byte[] Data);

    /// <summary>
    /// Where a signature is offered and whether it is the default, for new messages and replies.
    /// </summary>
    internal sealed record SignatureFlags(bool IncludeForReply, bool DefaultForReply, bool IncludeForNew, bool DefaultForNew);
}
