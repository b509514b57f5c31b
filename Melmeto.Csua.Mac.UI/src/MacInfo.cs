/*
 * Collects, once at construction, the app's assembly version, the path of appsettings.json in the
 * bundle's resources, the macOS version string, and the short versions of Outlook and Mail from
 * their bundles' Info.plist files. The properties only return these stored values.
 */
using System.IO;
using System.Reflection;
using Foundation;

namespace Melmeto.Csua.Mac.UI;

internal sealed class MacInfo : IMacInfo
{
    private readonly string _version;
    private readonly string _appSettingsPath;
    private readonly string _outlookVersion;
    private readonly string _macMailVersion;
    private readonly string _macOsVersion;

    public MacInfo()
    {
        _version = typeof(MacInfo).Assembly.GetName().Version?.ToString(3) ?? string.Empty;
        _appSettingsPath = Path.Combine(NSBundle.MainBundle.ResourcePath, "appsettings.json");
        _macOsVersion = NSProcessInfo.ProcessInfo.OperatingSystemVersionString;
        _outlookVersion = GetBundleVersion("/Applications/Microsoft Outlook.app");
        _macMailVersion = GetBundleVersion("/System/Applications/Mail.app");
    }

    public string CsuaVersion { get => _version; }

    public string AppSettingsPath { get => _appSettingsPath; }

    public string OutlookVersion { get => _outlookVersion; }

    public string MacMailVersion { get => _macMailVersion; }

    public string MacOsVersion { get => _macOsVersion; }

    /// <summary>
    /// The version in the app bundle's Info.plist; empty when the app is not installed.
    /// </summary>
    private static string GetBundleVersion(string bundlePath)
        => NSDictionary.FromFile(Path.Combine(bundlePath, "Contents", "Info.plist"))?["CFBundleShortVersionString"]?.ToString()
           ?? string.Empty;
}
