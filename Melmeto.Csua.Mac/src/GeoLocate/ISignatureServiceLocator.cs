using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Melmeto.Csua.Mac.GeoLocate
{
    /// <summary>
    /// Looks up the signature service location for a mail domain.
    /// </summary>
    interface ISignatureServiceLocator
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        Task<Location> GetSignatureServiceLocationAsync(string domain, 
            CancellationToken cancel);
    }
}
