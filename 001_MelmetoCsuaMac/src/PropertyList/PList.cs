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

        public PList(XDocument document, PListFormat format)
        {
        }

        public XDocument Document => _document;

        public PListFormat Format => _format;
    }
}
