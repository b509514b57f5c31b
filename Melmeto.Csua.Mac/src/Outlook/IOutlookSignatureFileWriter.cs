/*
 * Declares asynchronous deletion of a signature by path and asynchronous writing of one
 * OutlookSignature.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Melmeto.Csua.Mac.Outlook
{
    internal interface IOutlookSignatureFileWriter
    {
        Task DeleteSignatureAsync(string path, CancellationToken cancel);

        Task WriteSignatureAsync(OutlookSignature signature, CancellationToken cancel);
    }
}
