/*
 * Builds Process objects from a start info, so callers can swap in another factory for process
 * creation.
 */
namespace Melmeto.Csua.Mac
{
    /// <summary>
    /// Default IProcessFactory implementation.
    /// </summary>
    internal sealed class ProcessFactory : IProcessFactory
    {
        /// <summary>
        /// The process is only created, not started; the caller starts and disposes it.
        /// </summary>
        public System.Diagnostics.Process CreateProcess(System.Diagnostics.ProcessStartInfo startInfo)
            => new System.Diagnostics.Process { StartInfo = startInfo };
    }
}
