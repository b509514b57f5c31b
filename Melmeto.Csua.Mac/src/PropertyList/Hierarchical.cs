using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Melmeto.Csua.Mac.PropertyList.Hierarchical
{
    /// <summary>
    /// Walks a property list's whole tree, whatever dicts and arrays nest its values.
    /// </summary>
    internal static class HierarchicalPListExtensions
    {
        /// <summary>
        /// The text of every key and string in the list, in document order.
        /// </summary>
        public static IEnumerable<string> KeysAndStrings(this XDocument document)
            => document.Descendants().Where(element => element.Name.LocalName is "key" or "string").Select(element => element.Value);
    }
}
