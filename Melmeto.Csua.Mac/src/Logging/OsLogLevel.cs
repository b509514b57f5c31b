/*
 * The byte values match os_log_type_t, so a level casts straight to the byte that Native's log
 * calls take.
 */
namespace Melmeto.Csua.Mac.Logging
{
    public enum OsLogLevel : byte
    {
        Default = 0x00,

        Info = 0x01,

        Debug = 0x02,

        Error = 0x10,

        Fault = 0x11
    }
}
