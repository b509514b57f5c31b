/*
 * Adapts the Microsoft.Extensions.Logging ILogger interface to an IOsLog sink. Log checks the
 * filter and maps the level to an OsLogLevel. WriteMessage then builds one multi-line text from
 * the formatted message, every active scope and the root exception, and hands it to the sink in a
 * single call. Scopes are pushed to, and read back from, the shared IExternalScopeProvider.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Extensions.Logging;


namespace Melmeto.Csua.Mac.Logging
{
  internal sealed class OsLogLogger : ILogger
  {
    private readonly string _categoryName;
    private readonly Func<string, LogLevel, bool> _filter;
    private readonly IOsLog _osLog;
    private readonly IExternalScopeProvider _scopeProvider;

    public OsLogLogger(string categoryName, Func<string, LogLevel, bool> filter, IExternalScopeProvider scopeProvider, IOsLog osLog)
    {
      _categoryName = categoryName;
      // With no filter, every level except None is enabled.
      _filter = filter ?? ((category, logLevel) => true);
      _scopeProvider = scopeProvider;
      _osLog = osLog;
    }

    public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None && _filter(_categoryName, logLevel);

    /// <summary>
    /// Without a scope provider, the shared no-op scope is returned, so callers can always dispose
    /// of the result.
    /// </summary>
    public IDisposable BeginScope<TState>(TState state) => _scopeProvider?.Push(state) ?? NullScope.Instance;

    private void WriteMessage(LogLevel logLevel, OsLogLevel osLogLevel, EventId eventId, string message, Exception exception)
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.AppendLine(message);

      // A scope that enumerates key-value pairs, as structured logging states do, gives one line
      // per pair, such as '  => RequestId: 42'. Any other scope gives one line from its ToString.
      _scopeProvider.ForEachScope(
        (scope, state) =>
        {
          if (scope is IEnumerable<KeyValuePair<string, object>> enumeratedScopes)
          {
            foreach (KeyValuePair<string, object> keyValuePair in enumeratedScopes)
            {
              stringBuilder.AppendLine($"  => {keyValuePair.Key}: {keyValuePair.Value}");
            }
          }
          else
          {
            stringBuilder.AppendLine($"  => {scope}");
          }
        },
        (string)null);

      if (exception != null)
      {
        // GetBaseException reduces a wrapped exception to its root cause, so only that exception's
        // text and stack trace are logged, not the wrappers.
        stringBuilder.AppendLine(exception.GetBaseException().ToString());
      }

      _osLog.Log(osLogLevel, stringBuilder.ToString());
    }

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
    {
      // Levels the filter rejects, and None, are not written.
      if (!IsEnabled(logLevel))
      {
        return;
      }

      // Trace and Debug map to Debug, Warning and Error both map to Error, Critical maps to Fault,
      // and anything else maps to Info.
      switch (logLevel)
      {
        case LogLevel.Trace:
          WriteMessage(logLevel, OsLogLevel.Debug, eventId: eventId, message: formatter(state, exception), exception);
          break;

        case LogLevel.Debug:
          WriteMessage(logLevel, OsLogLevel.Debug, eventId: eventId, message: formatter(state, exception), exception);
          break;

        case LogLevel.Information:
          WriteMessage(logLevel, OsLogLevel.Info, eventId: eventId, message: formatter(state, exception), exception);
          break;

        case LogLevel.Warning:
          WriteMessage(logLevel, OsLogLevel.Error, eventId: eventId, message: formatter(state, exception), exception);
          break;

        case LogLevel.Error:
          WriteMessage(logLevel, OsLogLevel.Error, eventId: eventId, message: formatter(state, exception), exception);
          break;

        case LogLevel.Critical:
          WriteMessage(logLevel, OsLogLevel.Fault, eventId: eventId, message: formatter(state, exception), exception);
          break;

        default:
          WriteMessage(logLevel, OsLogLevel.Info, eventId: eventId, message: formatter(state, exception), exception);
          break;
      }
    }
  }
}
