using System;
using System.Collections.Generic;

namespace Melmeto.Csua.Mac.Download
{
  /// <summary>
  /// Values are captured once at construction, so later changes on the machine are not reflected.
  /// </summary>
  internal sealed class MachineInfo
  {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public MachineInfo(IMacInfo macInfo, IReadOnlyCollection<string> macAddresses)
    {
      OperatingSystemVersion = macInfo.MacOsVersion.ToString();
      OutlookVersion = macInfo.OutlookVersion;
      MacMailVersion = macInfo.MacMailVersion;
      // A null address list becomes empty, so MacAddresses is never null.
      MacAddresses = macAddresses ?? Array.Empty<string>();
    }

    public IReadOnlyCollection<string> MacAddresses
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get;
    }

    public string MacMailVersion
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get;
    }

    public string OperatingSystemVersion
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get;
    }

    public string OutlookVersion
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get;
    }
  }
}
