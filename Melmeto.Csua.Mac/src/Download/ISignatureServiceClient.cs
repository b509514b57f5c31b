/*
 * Declares one cancellable call that sends a SignatureRequest with an access token and returns a
 * SignatureResponse.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Melmeto.Csua.Mac.Download
{
    interface ISignatureServiceClient
    {
        Task<SignatureResponse> GetSignaturesAsync(SignatureRequest request, 
            string accessToken, CancellationToken cancel);
    }
}
