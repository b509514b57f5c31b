/*
 * Declares a per-level enabled check and a logging call that takes an OsLogLevel and a message.
 */
namespace Melmeto.Csua.Mac.Logging
{
    internal interface IOsLog
    {
        bool IsEnabled(OsLogLevel osLogLevel);

        void Log(OsLogLevel osLogLevel, string message);
    }
}
