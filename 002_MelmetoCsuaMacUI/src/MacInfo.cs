using System.Runtime.CompilerServices;

namespace Melmeto.Csua.Mac.UI;

/// <summary>
/// Supplies the app, system and mail client versions plus the settings path. Its properties are
/// get-only, so values stay fixed for the instance's lifetime.
/// </summary>
internal sealed class MacInfo : IMacInfo
{
    private readonly string _version;
    private readonly string _appSettingsPath;
    private readonly string _outlookVersion;
    private readonly string _macMailVersion;
    private readonly string _macOsVersion;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public MacInfo()
    {
    }

    public string CsuaVersion { [MethodImpl(MethodImplOptions.NoInlining)] get; }

    public string AppSettingsPath { [MethodImpl(MethodImplOptions.NoInlining)] get; }

    public string OutlookVersion { [MethodImpl(MethodImplOptions.NoInlining)] get; }

    public string MacMailVersion { [MethodImpl(MethodImplOptions.NoInlining)] get; }

    public string MacOsVersion { [MethodImpl(MethodImplOptions.NoInlining)] get; }
}
