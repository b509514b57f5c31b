/*
 * Groups the Outlook settings with the list of rendered signatures, as returned for one address.
 */
namespace Melmeto.Csua.Mac.Download
{
    using System.Collections.Generic;

    internal sealed class SignatureResponse
    {
        private readonly SignatureOutlookSettings _settings;
        private readonly IReadOnlyCollection<RenderedSignature> _signatures;

        public SignatureResponse(SignatureOutlookSettings settings, IReadOnlyCollection<RenderedSignature> signatures)
        {
            _settings = settings;
            _signatures = signatures;
        }

        public SignatureOutlookSettings Settings
        {
            get => _settings;
        }

        public IReadOnlyCollection<RenderedSignature> Signatures
        {
            get => _signatures;
        }
    }
}
