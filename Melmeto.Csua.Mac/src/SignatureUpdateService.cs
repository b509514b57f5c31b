/*
 * Repeats signature updates until the host stops. Each pass backs up the current signatures, asks
 * the updater to refresh them and logs the outcome. When an event sender exists, it also reports
 * success or the error message. The time span the updater returns sets the wait before the next
 * pass, and a failure waits ten seconds instead. Cancelling the stopping token ends the loop,
 * whether it is in a pass or in the wait.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Melmeto.Csua.Mac.Properties;
using Melmeto.Csua.Mac.Backup;
using Melmeto.Csua.Mac.IPC;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Melmeto.Csua.Mac
{
    internal sealed class SignatureUpdateService : BackgroundService2
    {
        /// <summary>
        /// A failed pass, whether it failed in the backup or in the update, is retried after this
        /// delay rather than after the updater's interval.
        /// </summary>
        private static readonly TimeSpan FailureRetryDelay = TimeSpan.FromSeconds(10);

        private readonly ISignatureBackup _backup;
        private readonly ILogger<SignatureUpdateService> _logger;
        private readonly ISignatureUpdater _updater;
        private readonly ITime _time;
        private readonly EventSender _eventSender;

        /// <summary>
        /// The updater does the work and the backup keeps copies of the signatures. The event
        /// sender is there only when the command line names a port.
        /// </summary>
        public SignatureUpdateService(ISignatureUpdater updater, ILogger<SignatureUpdateService> logger, ISignatureBackup backup,
            ITime time, EventSender eventSender = null)
        {
            _updater = updater;
            _logger = logger;
            _backup = backup;
            _time = time;
            _eventSender = eventSender;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // The first pass runs off the caller's thread, so starting the host does not wait for it.
            await Task.Yield();

            while (!stoppingToken.IsCancellationRequested)
            {
                TimeSpan wait;

                try
                {
                    _logger.LogInformation(Resources.SignatureUpdateStarting);
                    // The backup runs before every update, so an exception here skips that pass's
                    // update and counts as a failure.
                    _backup.BackupSignatures();
                    wait = await _updater.UpdateSignaturesAsync(stoppingToken).ConfigureAwait(false);
                    _logger.LogInformation(Resources.SignatureUpdateCompleted);
                    _eventSender?.Send(new SignatureUpdateEvent { Success = true });
                }
                catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
                {
                    break;
                }
                catch (Exception e)
                {
                    _logger.LogError(e, Resources.SignatureUpdateFailed);
                    _eventSender?.Send(new SignatureUpdateEvent { Success = false, Error = e.Message });
                    wait = FailureRetryDelay;
                }

                try
                {
                    await _time.Delay(wait, stoppingToken).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
            }
        }
    }
}
