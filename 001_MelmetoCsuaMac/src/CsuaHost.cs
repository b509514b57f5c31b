using System;
using Melmeto.Csua.Mac.Auth;
using Melmeto.Csua.Mac.Backup;
using Melmeto.Csua.Mac.Configuration;
using Melmeto.Csua.Mac.Download;
using Melmeto.Csua.Mac.GeoLocate;
using Melmeto.Csua.Mac.IPC;
using Melmeto.Csua.Mac.Log;
using Melmeto.Csua.Mac.MacMail;
using Melmeto.Csua.Mac.Outlook;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Melmeto.Csua.Mac
{
    /// <summary>
    /// Wraps a generic host built from the command-line args, the Mac info and extra service
    /// registrations.
    /// </summary>
    public sealed class CsuaHost
    {
        private readonly IHost _host;
        private readonly ILogger<CsuaHost> _logger;
        private readonly IMacInfo _macInfo;

        public CsuaHost(string[] args, IMacInfo macInfo, Action<IServiceCollection> configureServices)
        {
        }

        public void Start()
        {
        }

        /// <summary>
        /// Blocks until the host has stopped, then disposes it. Stopping must come first, or the
        /// hosted services lose their graceful shutdown.
        /// </summary>
        public void Stop()
        {
            _host.StopAsync().GetAwaiter().GetResult();

            _host.Dispose();
        }

        /// <summary>
        /// Host lifetime that takes its place in the host instead of the default console lifetime.
        /// </summary>
        private sealed class FakeLifetime : IHostLifetime
        {
            public FakeLifetime()
            {
            }
        }
    }
}
