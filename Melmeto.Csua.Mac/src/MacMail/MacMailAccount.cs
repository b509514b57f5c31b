/*
 * Holds one Mail account's identifier, its address and an EWS root folder id.
 */
namespace Melmeto.Csua.Mac.MacMail
{
    internal sealed class MacMailAccount
    {
        public MacMailAddress EmailAddress { set; get; }

        public string EwsRootFolderId { set; private get; }

        public string Id { set; get; }
    }
}
