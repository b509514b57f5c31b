/*
 * Declares creating a Process object from a ProcessStartInfo instead of constructing one directly.
 */
using System.Diagnostics;

namespace Melmeto.Csua.Mac
{
    internal interface IProcessFactory
    {
        Process CreateProcess(ProcessStartInfo startInfo);
    }
}
