using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;

namespace Melmeto.Csua.Mac.Download
{
  /// <summary>
  /// Its IMacInfo source is fixed at construction.
  /// </summary>
  internal sealed class MachineInfoProvider : IMachineInfoProvider
  {
    private readonly IMacInfo _macInfo;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public MachineInfoProvider(IMacInfo macInfo)
    {
      _macInfo = macInfo;
    }
  }
}
