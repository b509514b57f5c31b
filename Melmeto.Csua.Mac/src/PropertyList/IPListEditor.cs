namespace Melmeto.Csua.Mac.PropertyList
{
    /// <summary>
    /// Parses, reads and writes property lists.
    /// </summary>
    public interface IPListEditor
    {
        PList Parse(byte[] bytes);

        PList Read(string path);

        void Write(string path, PList plist);

        /// <summary>
        /// Applies the change to the list's document in memory; Save or Write persists it.
        /// </summary>
        void Edit(PList plist, System.Action<System.Xml.Linq.XDocument> edit);
    }
}
