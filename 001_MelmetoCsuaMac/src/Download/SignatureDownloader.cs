namespace Melmeto.Csua.Mac.Download
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http.Headers;
    using System.Net.Mail;
    using System.Threading;
    using System.Threading.Tasks;
    using Auth;
    using GeoLocate;
    using Microsoft.Extensions.Logging;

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

        public async Task GetSignaturesAsync(IReadOnlyCollection<MailClientAddress> addresses, CancellationToken cancel)
        {
            // Entries are grouped by the parsed MailAddress, so several clients sharing one
            // mailbox cause a single request. A malformed address makes the MailAddress
            // constructor throw and ends the whole loop.
            foreach (var group in addresses.GroupBy(entry => new MailAddress(entry.Mail)))
            {
                await GetSignaturesAsync(group.Key, group.Select(entry => entry.Client).ToList(), cancel).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns NotFound with a null response when no service location exists; otherwise returns
        /// Ok with whatever the client returned.
        /// </summary>
        public async Task<(UpdateStatus status, SignatureResponse response)> GetSignaturesAsync(
            MailAddress address,
            IReadOnlyCollection<ClientType> clientTypes,
            CancellationToken cancel)
        {
            // Each address is located first; when no regional service is found, no token is
            // requested and no network call is made.
            var location = await _signatureServiceLocator.GetSignatureServiceLocationAsync(address, cancel).ConfigureAwait(false);

            if (location is null)
            {
                return (UpdateStatus.NotFound, null);
            }

            var client = _clientFactory.Create(location);
            // The request carries an empty context dictionary and the client types from the group
            // for this address.
            var request = new SignatureRequest(address.Address, _machineInfoProvider.GetMachineInfo(), clientTypes, new Dictionary<string, string>());
            var result = await _authenticator.AcquireTokenAsync(address, cancel).ConfigureAwait(false);
            var httpResult = await client.PostUpdateRequestAsync(request, new AuthenticationHeaderValue("Bearer", result.AccessToken), cancel).ConfigureAwait(false);
            return (UpdateStatus.Ok, httpResult);
        }
    }
}
