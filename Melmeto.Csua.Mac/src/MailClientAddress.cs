using System;
using System.Net.Mail;
using Melmeto.Csua.Mac.Download;
using Microsoft.Extensions.Logging;

namespace Melmeto.Csua.Mac
{
    /// <summary>
    /// One address in one mail client, carrying its download result, error and update status. The
    /// values can be set from outside, but only this class reads them.
    /// </summary>
    internal abstract class MailClientAddress
    {
        protected MailClientAddress()
        {
        }

        protected MailClientAddress(MailAddress address)
        {
            Address = address;
        }

        public abstract ClientType ClientType { get; }

        public MailAddress Address { get; set; }

        public SignatureResponse DownloadResult { private get; set; }

        public Exception Exception { private get; set; }

        public UpdateStatus Status { private get; set; }

        /// <summary>
        /// The service's answer, when the download for this address succeeded.
        /// </summary>
        public bool TryGetDownloadResult(out SignatureResponse downloadResult)
        {
            downloadResult = Status == UpdateStatus.Downloaded ? DownloadResult : null;
            return downloadResult is not null;
        }

        /// <summary>
        /// Logs why this address's signatures are left as they are: a postponed download or an error.
        /// </summary>
        public void LogNotUpdated(ILogger logger, string postponedMessage, string errorMessage)
        {
            if (Status == UpdateStatus.Postponed)
            {
                logger.LogWarning(postponedMessage, Address.Address);
            }
            else if (Status == UpdateStatus.Error)
            {
                logger.LogError(Exception, errorMessage, Address.Address);
            }
        }
    }
}
