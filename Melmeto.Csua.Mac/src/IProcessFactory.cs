using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Melmeto.Csua.Mac
{
    /// <summary>
    /// Creates processes from start info, so process launching can be swapped out.
    /// </summary>
    internal interface IProcessFactory
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        Process CreateProcess(ProcessStartInfo startInfo);
    }
}
