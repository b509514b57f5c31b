using System;
using Melmeto.Csua.Mac.Backup;
using Melmeto.Csua.Mac.IPC;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Melmeto.Csua.Mac
{
    /// <summary>
    /// Runs the signature updater on a schedule in the background.
    /// </summary>
    internal sealed class SignatureUpdateService : BackgroundService2
    {
        /// <summary>
        /// After a failed run, the next attempt waits 10 seconds instead of the normal schedule.
        /// </summary>
        private static readonly TimeSpan FailureRetryDelay = TimeSpan.FromSeconds(10);

        private readonly ISignatureBackup _backup;
        private readonly ILogger<SignatureUpdateService> _logger;
        private readonly ISignatureUpdater _updater;

        /// <summary>
        /// The updater does the work and the backup keeps copies of the signatures.
        /// </summary>
        public SignatureUpdateService(ISignatureUpdater updater, ILogger<SignatureUpdateService> logger, ISignatureBackup backup)
        {
        }
    }
}
