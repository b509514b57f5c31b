/*
 * One flag about placing the signature, false until bound.
 */
namespace Melmeto.Csua.Mac.Configuration
{
    internal sealed class MacMailOptions
    {
        public bool SetSignatureAboveQuotedText { get; set; }
    }
}
