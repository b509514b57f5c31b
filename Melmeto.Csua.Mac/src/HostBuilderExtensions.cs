/*
 * Registers every service the application needs, grouped by area: options, backup, download and
 * authentication, Outlook, Apple Mail, and the background update loop. Each area has its own
 * extension method, and AddCsuaServices chains them in one call. Options are bound from
 * configuration once, at registration time. The download area also sets up the HTTP clients, a
 * retry policy for each request, and an MSAL public client whose token cache lives in the
 * keychain.
 */
using System.Data.Common;
using Melmeto.Csua.Mac.Auth;
using Melmeto.Csua.Mac.Backup;
using Melmeto.Csua.Mac.Configuration;
using Melmeto.Csua.Mac.Download;
using Melmeto.Csua.Mac.GeoLocate;
using Melmeto.Csua.Mac.IPC;
using Melmeto.Csua.Mac.MacMail;
using Melmeto.Csua.Mac.Outlook;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Identity.Client;

namespace Melmeto.Csua.Mac
{
    /// <summary>
    /// Holds extension methods for configuring the host builder.
    /// </summary>
    internal static class HostBuilderExtensions
    {
        /// <summary>
        /// The name of the pooled HttpClient that talks to the signature service.
        /// </summary>
        public const string SignatureServiceClientName = "SignatureService";

        public static IServiceCollection AddCsuaServices(this IServiceCollection services, IConfiguration configuration)
        {
            // Every service here is a singleton, so the whole host shares one instance of each.
            // The hosted SignatureUpdateService is the only entry point that runs work on its own.
            return services
                .AddCsuaOptions(configuration)
                .AddCsuaBackup()
                .AddCsuaDownload(configuration)
                .AddCsuaOutlook()
                .AddCsuaMacMail()
                .AddSingleton<ITime, Time>()
                .AddSingleton<IProcessFactory, ProcessFactory>()
                .AddSingleton<ISignatureUpdater, SignatureUpdater>()
                .AddHostedService<SignatureUpdateService>();
        }

        public static IServiceCollection AddCsuaOptions(this IServiceCollection services, IConfiguration configuration)
        {
            // Each section is bound once, here. Get returns null when a section is missing or
            // empty, so a default instance is registered instead and resolving an options type
            // never fails. Later changes to the configuration are not seen.
            return services
                .AddSingleton(configuration.GetSection("Client").Get<ClientOptions>() ?? new ClientOptions())
                .AddSingleton(configuration.GetSection("Download").Get<DownloadOptions>() ?? new DownloadOptions())
                .AddSingleton(configuration.GetSection("GeoLocate").Get<GeoLocateOptions>() ?? new GeoLocateOptions())
                .AddSingleton(configuration.GetSection("Authentication").Get<AuthenticationOptions>() ?? new AuthenticationOptions())
                .AddSingleton(configuration.GetSection("MacMail").Get<MacMailOptions>() ?? new MacMailOptions());
        }

        public static IServiceCollection AddCsuaBackup(this IServiceCollection services)
        {
            return services
                .AddSingleton<ISignatureBackup, SignatureBackup>()
                .AddSingleton<ISignatureBackupOutlook, SignatureBackupOutlook>()
                .AddSingleton<ISignatureBackupMacMail, SignatureBackupMacMail>();
        }

        /// <summary>
        /// Sets up everything a download pass needs: an optional event sender, caching, HTTP
        /// clients, service lookup, authentication and the downloader itself.
        /// </summary>
        public static IServiceCollection AddCsuaDownload(this IServiceCollection services, IConfiguration configuration)
        {
            // The pass's outcome is sent only when the command line names a port to send it to.
            if (configuration.GetValue<int?>("EventPort") is int eventPort)
            {
                // When there is no EventPort value, no EventSender is registered, and
                // SignatureUpdateService receives its default of null.
                services.AddSingleton(new EventSender(eventPort));
            }

            services.AddMemoryCache();
            // Registers the default HttpClient factory, which the named client below builds on.
            services.AddHttpClient();
            // The timeout is read from DownloadOptions each time a client is created, not when the
            // client is registered.
            services.AddHttpClient(SignatureServiceClientName,
                    (provider, client) => client.Timeout = provider.GetRequiredService<DownloadOptions>().Timeout)
                .AddPolicyHandler((provider, request) => ActivatorUtilities.CreateInstance<DownloadRetryPolicy>(provider, request));

            return services
                .AddSingleton<ISignatureServiceLocator, SignatureServiceLocator>()
                .AddSingleton<ISignatureServiceClientFactory, SignatureServiceClientFactory>()
                .AddSingleton<IMachineInfoProvider, MachineInfoProvider>()
                .AddSingleton<ISignatureDownloader, SignatureDownloader>()
                .AddSingleton<IKeyChain, KeyChain>()
                .AddSingleton(CreatePublicClientApplication)
                .AddSingleton<IAuthenticator, Authenticator>();
        }

        public static IServiceCollection AddCsuaOutlook(this IServiceCollection services)
        {
            // Anything that asks for a DbProviderFactory gets SQLite's shared factory instance.
            return services
                .AddSingleton<DbProviderFactory>(SqliteFactory.Instance)
                .AddSingleton<IOutlookPaths, OutlookPaths>()
                .AddSingleton<IOutlookDatabaseFactory, OutlookDatabaseFactory>()
                .AddSingleton<IOutlookProfileLoader, OutlookProfileLoader>()
                .AddSingleton<IOutlookHxAccountLoader, OutlookHxAccountLoader>()
                .AddSingleton<IOutlookSignatureAttachmentReader, OutlookSignatureAttachmentReader>()
                .AddSingleton<IOutlookSignatureAttachmentWriter, OutlookSignatureAttachmentWriter>()
                .AddSingleton<IOutlookSignatureFileReader, OutlookSignatureFileReader>()
                .AddSingleton<IOutlookSignatureFileWriter, OutlookSignatureFileWriter>()
                .AddSingleton<IOutlookSignatureWriter, OutlookSignatureWriter>()
                .AddSingleton<IOutlookSettingsWriter, OutlookSettingsWriter>();
        }

        public static IServiceCollection AddCsuaMacMail(this IServiceCollection services)
        {
            return services
                .AddSingleton<IMacMailPaths, MacMailPaths>()
                .AddSingleton<IMacMailAccountLoader, MacMailAccountLoader>()
                .AddSingleton<IMacMailAccountsMapEditor, MacMailAccountsMapEditor>()
                .AddSingleton<IMacMailAllSignaturesEditor, MacMailAllSignaturesEditor>()
                .AddSingleton<IMacMailSignatureMimeEditor, MacMailSignatureMimeEditor>()
                .AddSingleton<IMacMailSignatureWriter, MacMailSignatureWriter>()
                .AddSingleton<IMacMailSettingsWriter, MacMailSettingsWriter>();
        }

        /// <summary>
        /// The application's user token cache is kept in the keychain: read before each access,
        /// written back after a change.
        /// </summary>
        private static IPublicClientApplication CreatePublicClientApplication(System.IServiceProvider provider)
        {
            var options = provider.GetRequiredService<AuthenticationOptions>();
            var keyChain = provider.GetRequiredService<IKeyChain>();
            // The ClientId, RedirectUri and Authority all come from the bound
            // AuthenticationOptions. Disabling instance discovery makes MSAL use the configured
            // authority as it is, with no discovery lookup.
            var app = PublicClientApplicationBuilder.Create(options.ClientId)
                .WithRedirectUri(options.RedirectUri)
                .WithAuthority(options.Authority)
                .WithInstanceDiscovery(false)
                .Build();

            // The cache is reloaded from the keychain before every access, so the in-memory cache
            // never outlives what the keychain holds. Entries are stored under the ClientId.
            app.UserTokenCache.SetBeforeAccess(args =>
                args.TokenCache.DeserializeMsalV3(keyChain.LoadTokenCache(options.ClientId)));
            app.UserTokenCache.SetAfterAccess(args =>
            {
                // Pure reads leave the state unchanged, so the keychain is written only when MSAL
                // actually changed the cache.
                if (args.HasStateChanged)
                {
                    keyChain.SaveTokenCache(options.ClientId, args.TokenCache.SerializeMsalV3());
                }
            });

            return app;
        }
    }
}
