/*
 * Declares creating a signature service client bound to one service URI string.
 */
namespace Melmeto.Csua.Mac.Download
{
    internal interface ISignatureServiceClientFactory
    {
        ISignatureServiceClient CreateSignatureServiceClient(string signatureServiceUri);
    }
}
