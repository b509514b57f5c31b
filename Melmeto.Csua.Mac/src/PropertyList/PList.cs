using System.Xml.Linq;

namespace Melmeto.Csua.Mac.PropertyList
{
    /// <summary>
    /// Property list content, together with the format to use when it is saved again.
    /// </summary>
    public sealed class PList
    {
        private readonly XDocument _document;
        private readonly PListFormat _format;
        private readonly IPListEditor _editor;

        /// <summary>
        /// The editor that read the list writes it back on Save.
        /// </summary>
        public PList(XDocument document, PListFormat format, IPListEditor editor = null)
        {
            _document = document;
            _format = format;
            _editor = editor;
        }

        public XDocument Document => _document;

        public PListFormat Format => _format;

        /// <summary>
        /// Writes the list to the path in its own format.
        /// </summary>
        public void Save(string path) => _editor.Write(path, this);
    }
}
