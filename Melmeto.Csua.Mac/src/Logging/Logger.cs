using Microsoft.Extensions.Logging;

namespace Melmeto.Csua.Mac.Logging
{
    /// <summary>
    /// The lowest level that OsLogLoggerProvider's default filter lets through.
    /// </summary>
    internal static class Logger
    {
        public static LogLevel MinimumLogLevel { get; set; } = LogLevel.Information;
    }
}
