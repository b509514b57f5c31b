using System.Runtime.CompilerServices;

namespace Melmeto.Csua.Mac.Download
{
    /// <summary>
    /// Supplies details about this machine.
    /// </summary>
    interface IMachineInfoProvider
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        MachineInfo GetMachineInfo();
    }
}
