/*
 * Builds a generic host whose configuration comes from a required JSON settings file and the
 * command line, and whose logs go only to the OS log provider. The caller drives the host
 * synchronously: construct it, call Start, then call Stop. The host never stops by itself, because
 * its lifetime ignores process signals. Registration runs in three steps: the lifetime first, then
 * the application's own services, then the caller's extra registrations.
 */
using System;
using Melmeto.Csua.Mac.Auth;
using Melmeto.Csua.Mac.Backup;
using Melmeto.Csua.Mac.Configuration;
using Melmeto.Csua.Mac.Download;
using Melmeto.Csua.Mac.GeoLocate;
using Melmeto.Csua.Mac.IPC;
using Melmeto.Csua.Mac.Logging;
using Melmeto.Csua.Mac.Properties;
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
        /// <summary>
        /// Resolved from the built host, so it uses the host's logging setup of the "Logging"
        /// section and the OS log provider.
        /// </summary>
        private readonly ILogger<CsuaHost> _logger;
        private readonly IMacInfo _macInfo;

        public CsuaHost(string[] args, IMacInfo macInfo, Action<IServiceCollection> configureServices)
        {
            _macInfo = macInfo;

            try
            {
                // The command-line args are added after the JSON file, so a value given on the
                // command line overrides the same key in the file. Because the file is not
                // optional, Build fails when the file at AppSettingsPath is missing.
                _host = new HostBuilder()
                    .ConfigureHostConfiguration(config => config.AddCommandLine(args))
                    .ConfigureAppConfiguration(config => config
                        .AddJsonFile(macInfo.AppSettingsPath, optional: false)
                        .AddCommandLine(args))
                    .ConfigureLogging((context, logging) => logging
                        .AddConfiguration(context.Configuration.GetSection("Logging"))
                        .ClearProviders()
                        .AddProvider(new OsLogLoggerProvider()))
                    .ConfigureServices((context, services) =>
                    {
                        // Registered before the other services, so it replaces the lifetime the
                        // host would otherwise use. Start and stop then follow only this class's
                        // Start and Stop calls.
                        services.AddSingleton<IHostLifetime, FakeLifetime>();
                        services.AddCsuaServices(context.Configuration);
                        // Runs last, so for single-service lookups the caller's registrations win
                        // over the ones added above.
                        configureServices(services);
                    })
                    .Build();
            }
            catch (Exception e)
            {
                // The host's own logging does not exist when building fails, so a separate OS log
                // provider records the failure and is disposed right after.
                using var provider = new OsLogLoggerProvider();
                provider.CreateLogger(typeof(CsuaHost).FullName).LogCritical(e, Resources.UnableToCreateHost);
                // Rethrows with the original stack, so the caller still sees the build failure.
                throw;
            }

            _logger = _host.Services.GetRequiredService<ILogger<CsuaHost>>();
        }

        public void Start()
        {
            _logger.LogInformation(Resources.ServiceStarting);
            // Blocks the calling thread until every hosted service's StartAsync has returned.
            _host.StartAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocks until the host has stopped, then disposes it. Stopping must come first, or the
        /// hosted services lose their graceful shutdown.
        /// </summary>
        public void Stop()
        {
            _host.StopAsync().GetAwaiter().GetResult();

            _host.Dispose();
            // Logged after disposal, so the stop message comes only once the stop and disposal
            // have both returned.
            _logger.LogInformation(Resources.ServiceStopped);
        }

        /// <summary>
        /// Host lifetime that takes its place in the host instead of the default console lifetime.
        /// </summary>
        private sealed class FakeLifetime : IHostLifetime
        {
            public FakeLifetime()
            {
            }

            /// <summary>
            /// Completes at once, so starting the host never waits for an outside signal.
            /// </summary>
            public System.Threading.Tasks.Task WaitForStartAsync(System.Threading.CancellationToken cancellationToken)
                => System.Threading.Tasks.Task.CompletedTask;

            /// <summary>
            /// Does nothing; stopping is driven only by the host's own StopAsync.
            /// </summary>
            public System.Threading.Tasks.Task StopAsync(System.Threading.CancellationToken cancellationToken)
                => System.Threading.Tasks.Task.CompletedTask;
        }
    }
}
