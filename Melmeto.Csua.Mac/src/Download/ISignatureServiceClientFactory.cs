using System.Runtime.CompilerServices;

namespace Melmeto.Csua.Mac.Download
{
    /// <summary>
    /// Creates a service client per URI, since the service location is looked up at run time.
    /// </summary>
    internal interface ISignatureServiceClientFactory
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        ISignatureServiceClient CreateSignatureServiceClient(string signatureServiceUri);
    }
}
