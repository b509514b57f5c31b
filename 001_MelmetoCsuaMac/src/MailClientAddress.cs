using System;
using System.Net.Mail;
using Melmeto.Csua.Mac.Download;

namespace Melmeto.Csua.Mac
{
    /// <summary>
    /// One address in one mail client, carrying its download result, error and update status. The
    /// values can be set from outside, but only this class reads them.
    /// </summary>
    internal abstract class MailClientAddress
    {
        public abstract ClientType ClientType { get; }

        public MailAddress Address { private get; set; }

        public SignatureResponse DownloadResult { private get; set; }

        public Exception Exception { private get; set; }

        public UpdateStatus Status { private get; set; }
    }
}
