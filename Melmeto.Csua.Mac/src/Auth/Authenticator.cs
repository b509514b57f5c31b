namespace Melmeto.Csua.Mac.Auth
{
    using System;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Net.Mail;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Identity.Client;
    using Microsoft.Extensions.Logging;
    using Configuration;
    using Properties;

    /// <summary>
    /// Acquires tokens through MSAL, silently or interactively, for the single user.read scope.
    /// </summary>
    internal sealed class Authenticator : IAuthenticator
    {
        private static readonly string[] Scopes = {"user.read"};
        private readonly IPublicClientApplication _app;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly ILogger<Authenticator> _logger;
        private readonly AuthenticationOptions _options;

        public Authenticator(IPublicClientApplication app, ILogger<Authenticator> logger, IHttpClientFactory httpClientFactory, AuthenticationOptions options)
        {
            _app = app;
            _options = options;
            _logger = logger;
            _httpClientFactory = httpClientFactory;
        }

        /// <summary>
        /// A cached account whose username is the address gets its token silently; the user is
        /// prompted only when there is none or MSAL says that a user interface is required.
        /// </summary>
        public async Task<AuthenticationResult> LoginAsync(MailAddress address, CancellationToken cancel)
        {
            try
            {
                var accounts = await _app.GetAccountsAsync().ConfigureAwait(false);
                var account = accounts.FirstOrDefault(entry => string.Equals(entry.Username, address.Address, StringComparison.OrdinalIgnoreCase));

                if (account is not null)
                {
                    _logger.LogInformation(Resources.AcquiringSilentAuthToken);

                    try
                    {
                        var result = await _app.AcquireTokenSilent(Scopes, account).ExecuteAsync(cancel).ConfigureAwait(false);
                        _logger.LogInformation(Resources.AcquiredSilentAuthTokenOnBehalf, address.Address);
                        return result;
                    }
                    catch (MsalUiRequiredException)
                    {
                    }
                }

                _logger.LogInformation(Resources.PromptingForAuthentication, address.Address);
                return await AcquireTokenAsync(address, _options.Authority, cancel).ConfigureAwait(false);
            }
            catch (MsalClientException e) when (e.ErrorCode == MsalError.AuthenticationCanceledError)
            {
                _logger.LogError(e, Resources.AuthenticationCanceled, address.Address);
                throw;
            }
            catch (Exception e)
            {
                _logger.LogError(e, Resources.AuthenticationFailed, address.Address, e.Message);
                throw;
            }
        }

        public async Task<AuthenticationResult> AcquireTokenAsync(
            MailAddress address,
            string authority,
            CancellationToken cancel)
        {
            var accounts = await _app.GetAccountsAsync().ConfigureAwait(false);
            // A cached account is matched by username equality with the address, ignoring case.
            // When one matches it is passed as a hint; otherwise the prompt starts with no account.
            var account = accounts.FirstOrDefault(entry => string.Equals(entry.Username, address.Address, StringComparison.OrdinalIgnoreCase));
            
            // Both branches always go through the interactive flow; the authority is applied on
            // each call, not fixed on the application.
            return account is not null
                ? await _app.AcquireTokenInteractive(Scopes).WithAccount(account).WithAuthority(authority).ExecuteAsync(cancel)
                    .ConfigureAwait(false)
                : await _app.AcquireTokenInteractive(Scopes).WithAuthority(authority).ExecuteAsync(cancel).ConfigureAwait(false);
        }
    }
}
