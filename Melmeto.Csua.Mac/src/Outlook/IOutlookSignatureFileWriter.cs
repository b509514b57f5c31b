using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Melmeto.Csua.Mac.Outlook
{
    /// <summary>
    /// Writes and deletes Outlook signature files.
    /// </summary>
    internal interface IOutlookSignatureFileWriter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        Task DeleteSignatureAsync(string path, CancellationToken cancel);

        [MethodImpl(MethodImplOptions.NoInlining)]
        Task WriteSignatureAsync(OutlookSignature signature, CancellationToken cancel);
    }
}
