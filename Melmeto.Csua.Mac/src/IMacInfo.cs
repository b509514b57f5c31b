/*
 * Exposes five read-only strings: an app settings path and four version strings.
 */
namespace Melmeto.Csua.Mac
{
    public interface IMacInfo
    {
        string AppSettingsPath { get; }

        string CsuaVersion { get; }

        string MacMailVersion { get; }

        string MacOsVersion { get; }
        
        string OutlookVersion { get; }
    }
}
