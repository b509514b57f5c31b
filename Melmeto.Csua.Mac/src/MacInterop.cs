/*
 * Holds a Core Foundation range layout and the file extensions used for signature and metadata
 * files.
 */
namespace Melmeto.Csua.Mac
{
    internal struct CFRange
    {
        /// <summary>
        /// Two 64-bit fields, matching the CFIndex pair that CFStringGetCharacters expects.
        /// </summary>
        public long Location;
        public long Length;
    }

    internal static class Constants
    {
        public const string MacMailSignatureExtension = ".mailsignature";
        public const string MetadataExtension = ".melmeto.json";
        public const string OutlookSignatureExtension = ".olk15Signature";
    }
}
