using System.Runtime.CompilerServices;

namespace Melmeto.Csua.Mac.PropertyList
{
    /// <summary>
    /// Parses, reads and writes property lists.
    /// </summary>
    public interface IPListEditor
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        PList Parse(byte[] bytes);

        [MethodImpl(MethodImplOptions.NoInlining)]
        PList Read(string path);

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Write(string path, PList plist);

        /// <summary>
        /// Applies the change to the list's document in memory; Save or Write persists it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Edit(PList plist, System.Action<System.Xml.Linq.XDocument> edit);
    }
}
