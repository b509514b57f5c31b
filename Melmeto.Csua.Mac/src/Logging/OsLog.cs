/*
 * Writes messages to the macOS unified log through native calls. Each instance creates one log
 * handle under a fixed subsystem name and the given category, then passes each message to it as
 * UTF-8 with a numeric level.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

using static Melmeto.Csua.Mac.Native;

namespace Melmeto.Csua.Mac.Logging
{
  [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Design choice")]
  public sealed partial class OsLog : IOsLog
  {
    private readonly IntPtr _osLog;

    public OsLog(string categoryName)
    {
      _osLog = os_log_create("com.melmeto.csua.mac", categoryName);
    }

    public bool IsEnabled(OsLogLevel osLogLevel) => OsLogTypeEnabled(_osLog, (byte)osLogLevel);

    public void Log(OsLogLevel osLogLevel, string message)
    {
      _ = OsLogTypeEnabled(_osLog, (byte)osLogLevel);

      // The marshaler holds the message as native UTF-8 for the native call, and the using block
      // disposes of it once the call returns.
      using (UTF8StringMarshaler marshal = new UTF8StringMarshaler(message))
      {
        OsLogWithType(_osLog, (byte)osLogLevel, marshal.GetNativePointer());
      }
    }
  }
}
