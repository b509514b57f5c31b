/*
 * Two flags, Mail and Outlook, both false until bound.
 */
namespace Melmeto.Csua.Mac.Configuration
{
    internal sealed class ClientOptions
    {
        public bool Mail { get; set; }

        public bool Outlook { get; set; }
    }
}
