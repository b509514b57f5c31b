using System.Runtime.CompilerServices;

namespace Melmeto.Csua.Mac
{
    /// <summary>
    /// Read-only facts about the host, the installed mail clients and this agent.
    /// </summary>
    public interface IMacInfo
    {
        /// <summary>
        /// Location of the agent's settings file.
        /// </summary>
        string AppSettingsPath { [MethodImpl(MethodImplOptions.NoInlining)]get; }

        /// <summary>
        /// Version strings for this agent, Apple Mail, macOS and Outlook.
        /// </summary>
        string CsuaVersion { [MethodImpl(MethodImplOptions.NoInlining)]get; }

        string MacMailVersion { [MethodImpl(MethodImplOptions.NoInlining)]get; }

        string MacOsVersion { [MethodImpl(MethodImplOptions.NoInlining)]get; }
        
        string OutlookVersion { [MethodImpl(MethodImplOptions.NoInlining)]get; }
    }
}
