using System;
using System.Net.Http;
using System.Net.Mail;
using Melmeto.Csua.Mac.Configuration;
using Melmeto.Csua.Mac.Download;
using Melmeto.Csua.Mac.MacMail;
using Melmeto.Csua.Mac.Outlook;
using Microsoft.Extensions.Logging;

namespace Melmeto.Csua.Mac
{
    /// <summary>
    /// Downloads signatures for the addresses found in the Outlook and Apple Mail accounts and
    /// writes them and the client settings into each client.
    /// </summary>
    internal sealed class SignatureUpdater : ISignatureUpdater
    {
        /// <summary>
        /// One hour, used as the fallback expiry.
        /// </summary>
        private static readonly TimeSpan DefaultExpiry = TimeSpan.FromHours(1);

        private readonly ClientOptions _clients;
        private readonly ISignatureDownloader _downloader;
        private readonly ILogger<SignatureUpdater> _logger;
        private readonly IMacMailAccountLoader _macMailAccountLoader;
        private readonly IMacMailSettingsWriter _macMailSettingsWriter;
        private readonly IMacMailSignatureWriter _macMailSignatureWriter;
        private readonly IOutlookHxAccountLoader _outlookHxAccountLoader;
        private readonly IOutlookProfileLoader _outlookProfileLoader;
        private readonly IOutlookSettingsWriter _outlookSettingsWriter;
        private readonly IOutlookSignatureWriter _outlookSignatureWriter;
        private readonly ITime _time;

        public SignatureUpdater(ILogger<SignatureUpdater> logger, ITime time, ClientOptions clients, ISignatureDownloader downloader, IOutlookProfileLoader outlookProfileLoader, IOutlookHxAccountLoader outlookHxAccountLoader, IOutlookSignatureWriter outlookSignatureWriter, IOutlookSettingsWriter outlookSettingsWriter, IMacMailAccountLoader macMailAccountLoader, IMacMailSignatureWriter macMailSignatureWriter, IMacMailSettingsWriter macMailSettingsWriter)
        {
        }
    }
}
