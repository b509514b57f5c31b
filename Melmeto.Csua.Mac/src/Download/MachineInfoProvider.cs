using System.Linq;
using System.Net.NetworkInformation;

namespace Melmeto.Csua.Mac.Download
{
  /// <summary>
  /// Its IMacInfo source is fixed at construction.
  /// </summary>
  internal sealed class MachineInfoProvider : IMachineInfoProvider
  {
    private readonly IMacInfo _macInfo;

    public MachineInfoProvider(IMacInfo macInfo)
    {
      _macInfo = macInfo;
    }

    /// <summary>
    /// The hardware addresses of the machine's interfaces that have one, as hex digits.
    /// </summary>
    public MachineInfo GetMachineInfo()
    {
      var macAddresses = NetworkInterface.GetAllNetworkInterfaces()
        .Select(networkInterface => networkInterface.GetPhysicalAddress().ToString())
        .Where(address => address.Length > 0 && address.Any(digit => digit != '0'))
        .Distinct()
        .ToList();

      return new MachineInfo(_macInfo, macAddresses);
    }
  }
}
