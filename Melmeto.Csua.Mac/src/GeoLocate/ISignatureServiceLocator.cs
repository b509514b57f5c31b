/*
 * Declares a cancellable asynchronous lookup of the signature service Location for a domain
 * string.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Melmeto.Csua.Mac.GeoLocate
{
    interface ISignatureServiceLocator
    {
        Task<Location> GetSignatureServiceLocationAsync(string domain, 
            CancellationToken cancel);
    }
}
