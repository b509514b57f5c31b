/*
 * Downloads signatures for a set of mail client entries and records the outcome on each one.
 * Entries are grouped by address. For each address, GetSignaturesAsync finds the service for the
 * domain, signs in through IAuthenticator, and posts one request that lists the distinct client
 * types. The resulting status, response and exception are then written back to every entry in the
 * group. A cancellation from the caller stops the whole loop. Any other failure only marks that
 * address as Postponed or Error, and the remaining addresses still run.
 */
namespace Melmeto.Csua.Mac.Download
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Net.Mail;
    using System.Threading;
    using System.Threading.Tasks;
    using Auth;
    using GeoLocate;
    using Http;
    using Microsoft.Extensions.Logging;
    using Properties;

    internal sealed class SignatureDownloader : ISignatureDownloader
    {
        private readonly IAuthenticator _authenticator;
        private readonly ISignatureServiceClientFactory _clientFactory;
        private readonly ILogger<SignatureDownloader> _logger;
        private readonly IMachineInfoProvider _machineInfoProvider;
        private readonly ISignatureServiceLocator _signatureServiceLocator;

        public SignatureDownloader(ILogger<SignatureDownloader> logger, ISignatureServiceLocator signatureServiceLocator, ISignatureServiceClientFactory clientFactory, IMachineInfoProvider machineInfoProvider, IAuthenticator authenticator)
        {
            _logger = logger;
            _signatureServiceLocator = signatureServiceLocator;
            _clientFactory = clientFactory;
            _machineInfoProvider = machineInfoProvider;
            _authenticator = authenticator;
        }

        public async Task DownloadSignaturesAsync(IReadOnlyCollection<MailClientAddress> addresses, CancellationToken cancel)
        {
            // Entries are grouped by address, ignoring case, so several clients sharing one
            // mailbox cause a single request. An address that does not parse again from its text
            // is logged and skipped; the other addresses go on.
            foreach (var group in addresses.GroupBy(entry => entry.Address, CaseInsensitiveMailAddressComparer.Instance))
            {
                // The continue skips the write-back at the end of the loop, so entries for an
                // unparsable address keep their previous Status.
                if (!MailAddress.TryCreate(group.Key?.Address, out var address))
                {
                    _logger.LogError(Resources.UnableToParseEmailAddress, group.Key?.Address);
                    continue;
                }

                // Each path below either assigns status or rethrows, so it is always set before
                // the write-back.
                UpdateStatus status;
                SignatureResponse response = null;
                Exception error = null;
                _logger.LogInformation(Resources.SignatureDownloadPostponed, address.Address);

                try
                {
                    (status, response) = await GetSignaturesAsync(address, group.Select(entry => entry.ClientType).Distinct().ToList(), cancel).ConfigureAwait(false);

                    if (status == UpdateStatus.Downloaded)
                    {
                        _logger.LogInformation(Resources.SignatureDownloaded, address.Address);
                    }
                }
                catch (OperationCanceledException) when (cancel.IsCancellationRequested)
                {
                    // Only a caller cancellation escapes. A TaskCanceledException without one,
                    // such as a timeout, falls through to the unreachable check and is postponed.
                    throw;
                }
                catch (Exception e) when (IsServiceUnreachable(e))
                {
                    // The next pass tries again; with no other schedule that is the default hour.
                    status = UpdateStatus.Postponed;
                    error = e;
                    _logger.LogWarning(e, Resources.SignatureDownloadSkipped, address.Address, DateTime.Now.Add(SignatureUpdater.DefaultExpiry));
                }
                catch (Exception e)
                {
                    // Any other failure, including a sign-in failure rethrown by LoginAsync, is
                    // recorded here and the next address is tried.
                    status = UpdateStatus.Error;
                    error = e;
                    _logger.LogError(e, Resources.SignatureDownloadFailed, address.Address);
                }

                // The whole group shares one outcome. On any error, response stays null and the
                // exception is set.
                foreach (var entry in group)
                {
                    entry.Status = status;
                    entry.DownloadResult = response;
                    entry.Exception = error;
                }
            }
        }

        /// <summary>
        /// A network error, a timeout or a gateway status left after the retries.
        /// </summary>
        private static bool IsServiceUnreachable(Exception e) => e switch
        {
            HttpStatusCodeException statusCodeException => statusCodeException.StatusCode is HttpStatusCode.BadGateway
                or HttpStatusCode.ServiceUnavailable or HttpStatusCode.GatewayTimeout,
            HttpRequestException => true,
            TaskCanceledException => true,
            _ => false,
        };

        /// <summary>
        /// Returns Skipped with a null response when no service location exists; otherwise returns
        /// Downloaded with whatever the client returned.
        /// </summary>
        public async Task<(UpdateStatus status, SignatureResponse response)> GetSignaturesAsync(
            MailAddress address,
            IReadOnlyCollection<ClientType> clientTypes,
            CancellationToken cancel)
        {
            var location = await _signatureServiceLocator.GetSignatureServiceLocationAsync(address.Host, cancel).ConfigureAwait(false);

            if (location is null)
            {
                // Nothing is sent and no sign-in happens, because the lookup comes before the
                // login.
                return (UpdateStatus.Skipped, null);
            }

            var client = _clientFactory.CreateSignatureServiceClient(location.Endpoint);
            // The context is always empty here.
            var request = new SignatureRequest(address.Address, _machineInfoProvider.GetMachineInfo(), clientTypes, new Dictionary<string, string>());
            var result = await _authenticator.LoginAsync(address, cancel).ConfigureAwait(false);
            var httpResult = await client.GetSignaturesAsync(request, result.AccessToken, cancel).ConfigureAwait(false);
            // Downloaded is returned whenever the post completes, whatever the response holds.
            return (UpdateStatus.Downloaded, httpResult);
        }
    }
}
