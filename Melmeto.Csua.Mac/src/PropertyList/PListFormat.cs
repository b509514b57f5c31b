namespace Melmeto.Csua.Mac.PropertyList
{
    /// <summary>
    /// Represents the format of the property list.
    /// </summary>
    public enum PListFormat : ulong
    {
        /// <summary>
        /// The format is unknown.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// The format is the OpenStep format.
        /// </summary>
        OpenStep = 1,

        /// <summary>
        /// The format is the XML format.
        /// </summary>
        Xml = 100,

        /// <summary>
        /// The format is the binary format.
        /// </summary>
        Binary = 200
    }
}
