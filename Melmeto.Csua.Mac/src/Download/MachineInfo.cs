/*
 * Holds a snapshot of the machine's OS, Outlook and Mail version strings and its hardware
 * addresses. The version strings are copied from an IMacInfo once, when the object is built.
 */
using System;
using System.Collections.Generic;

namespace Melmeto.Csua.Mac.Download
{
  internal sealed class MachineInfo
  {
    public MachineInfo(IMacInfo macInfo, IReadOnlyCollection<string> macAddresses)
    {
      OperatingSystemVersion = macInfo.MacOsVersion;
      OutlookVersion = macInfo.OutlookVersion;
      MacMailVersion = macInfo.MacMailVersion;
      // A null address collection becomes an empty array, so MacAddresses is never null.
      MacAddresses = macAddresses ?? Array.Empty<string>();
    }

    public IReadOnlyCollection<string> MacAddresses
    {
      get;
    }

    public string MacMailVersion
    {
      get;
    }

    public string OperatingSystemVersion
    {
      get;
    }

    public string OutlookVersion
    {
      get;
    }
  }
}
