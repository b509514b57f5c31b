/*
 * Reads a binary, XML or ASCII property list into an XDocument, converting non-XML input to XML
 * with Foundation's serializer. Callers can edit that document and write it back in the remembered
 * format or a given one. Writing always first serializes the document as indented UTF-8 XML
 * without a byte order mark; for non-XML formats those bytes are parsed again and re-serialized.
 * Serializer parse failures surface as FormatException.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Foundation;
using Melmeto.Csua.Mac.PropertyList;

namespace Melmeto.Csua.Mac.UI;

internal sealed partial class PListEditor : IPListEditor
{
    private static readonly Encoding Utf8NoBom = new UTF8Encoding(false);

    public void Write(string path, PList plist)
    {
        // The save format comes from the plist's own format.
        Write(path, plist.Document, plist.Format);
    }

    /// <summary>
    /// A binary, XML or ASCII property list, as an XML document that remembers its format.
    /// </summary>
    public PList Parse(byte[] bytes)
    {
        // format is passed by ref: it starts as Xml and the serializer overwrites it with the
        // format it detects in the data.
        var format = NSPropertyListFormat.Xml;
        var value = NSPropertyListSerialization.PropertyListWithData(NSData.FromArray(bytes), ref format, out var error)
                    ?? throw new FormatException(error?.LocalizedDescription);
        var xml = format == NSPropertyListFormat.Xml
            ? bytes
            : NSPropertyListSerialization.DataWithPropertyList(value, NSPropertyListFormat.Xml, out _).ToArray();

        // Plist XML carries a DOCTYPE, which the reader's default Prohibit setting would reject
        // with an exception; Ignore skips it.
        using var reader = XmlReader.Create(new MemoryStream(xml), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore });
        // The detected format is cast to PListFormat by its numeric value, and Write casts it back
        // the same way.
        return new PList(XDocument.Load(reader), (PListFormat)format, this);
    }

    public PList Read(string path) => Parse(File.ReadAllBytes(path));

    public void Edit(PList plist, Action<XDocument> edit) => edit(plist.Document);

    /// <summary>
    /// XML is written as the document stands; other formats are converted from it.
    /// </summary>
    public void Write(string path, XDocument document, PListFormat format)
    {
        using var stream = new MemoryStream();

        // The writer is disposed in its own block so it flushes into the stream before ToArray
        // reads it.
        using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = Utf8NoBom, Indent = true }))
        {
            document.Save(writer);
        }

        var bytes = stream.ToArray();

        if (format != PListFormat.Xml)
        {
            var xmlFormat = NSPropertyListFormat.Xml;
            var value = NSPropertyListSerialization.PropertyListWithData(NSData.FromArray(bytes), ref xmlFormat, out var error)
                        ?? throw new FormatException(error?.LocalizedDescription);
            bytes = NSPropertyListSerialization.DataWithPropertyList(value, (NSPropertyListFormat)format, out _).ToArray();
        }

        File.WriteAllBytes(path, bytes);
    }
}
