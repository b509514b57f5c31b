using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;

namespace Melmeto.Csua.Mac
{
    /// <summary>
    /// Base for hosted services whose long-running work lives in ExecuteAsync; subclasses supply
    /// only that method.
    /// </summary>
    internal abstract class BackgroundService2 : IHostedService, IDisposable
    {
        private Task _executingTask;
        private CancellationTokenSource _stoppingCts;

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Implementations should observe stoppingToken so that stopping the host can end the work.
        /// </summary>
        protected abstract Task ExecuteAsync(CancellationToken stoppingToken);
    }
}
