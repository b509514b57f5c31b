/*
 * Runs a subclass's long-running loop as a hosted service: StartAsync links a cancellation source
 * to the host's token and starts ExecuteAsync with it, StopAsync cancels that source and waits for
 * the loop, and Dispose cancels and releases the source.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;

namespace Melmeto.Csua.Mac
{
    internal abstract class BackgroundService2 : IHostedService, IDisposable
    {
        private Task _executingTask;
        private CancellationTokenSource _stoppingCts;

        public virtual void Dispose()
        {
            _stoppingCts?.Cancel();
            _stoppingCts?.Dispose();
        }

        public virtual Task StartAsync(CancellationToken cancellationToken)
        {
            _stoppingCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            _executingTask = ExecuteAsync(_stoppingCts.Token);

            // A task that has already finished is returned so its failure reaches the host.
            return _executingTask.IsCompleted ? _executingTask : Task.CompletedTask;
        }

        public virtual async Task StopAsync(CancellationToken cancellationToken)
        {
            if (_executingTask == null)
            {
                return;
            }

            try
            {
                _stoppingCts.Cancel();
            }
            finally
            {
                // Returns when the loop ends or the host's stop token fires, whichever comes
                // first; a fault in the loop is not rethrown here.
                await Task.WhenAny(_executingTask, Task.Delay(Timeout.Infinite, cancellationToken)).ConfigureAwait(false);
            }
        }

        protected abstract Task ExecuteAsync(CancellationToken stoppingToken);
    }
}
