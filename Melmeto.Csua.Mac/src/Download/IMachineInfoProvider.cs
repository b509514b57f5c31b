/*
 * Declares one synchronous call that returns a MachineInfo value.
 */
namespace Melmeto.Csua.Mac.Download
{
    interface IMachineInfoProvider
    {
        MachineInfo GetMachineInfo();
    }
}
