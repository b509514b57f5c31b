using System.Runtime.CompilerServices;

namespace Melmeto.Csua.Mac.Logging
{
    /// <summary>
    /// Thin wrapper over the macOS unified log.
    /// </summary>
    internal interface IOsLog
    {
        /// <summary>
        /// Check this first, so messages are not built for levels that are off.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsEnabled(OsLogLevel osLogLevel);

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Log(OsLogLevel osLogLevel, string message);
    }
}
