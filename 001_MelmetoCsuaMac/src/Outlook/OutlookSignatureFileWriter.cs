using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;

namespace Melmeto.Csua.Mac.Outlook {
    /// <summary>
    /// Writes signature files into a profile, marked with a fixed creator code.
    /// </summary>
    internal sealed class OutlookSignatureFileWriter : IOutlookSignatureFileWriter {
        private const int MacCreator = 1330661709;
        private readonly ILogger<OutlookSignatureFileWriter> _logger;
        private readonly ITime _time;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OutlookSignatureFileWriter(ITime time, ILogger<OutlookSignatureFileWriter> logger) {
        }

        /// <summary>
        /// Writes the signature's content to an already open stream; the caller owns and closes the
        /// stream.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Write(Stream stream, OutlookSignature signature) {
        }
    
        public System.Threading.Tasks.Task DeleteSignatureAsync(string path, System.Threading.CancellationToken cancel) => throw new System.NotImplementedException();

        public System.Threading.Tasks.Task WriteSignatureAsync(OutlookSignature signature, System.Threading.CancellationToken cancel) => throw new System.NotImplementedException();

}
}
