/*
 * Creates OsLogLogger instances for the unified log. One OsLog per category name is reused across
 * all providers through a static cache guarded by a lock.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;

namespace Melmeto.Csua.Mac.Logging
{
  internal sealed class OsLogLoggerProvider : ILoggerProvider, ISupportExternalScope
  {
    private static readonly Dictionary<string, OsLog> Logs = new Dictionary<string, OsLog>();
    private static readonly object LogsLock = new object();

    private readonly Func<string, LogLevel, bool> _filter;
    private IExternalScopeProvider _scopeProvider;

    public OsLogLoggerProvider(Func<string, LogLevel, bool> filter = null)
    {
      // The default filter reads Logger.MinimumLogLevel on every check, so a later change to that
      // value also applies to existing loggers.
      _filter = filter ?? ((category, logLevel) => logLevel >= Logger.MinimumLogLevel);
    }

    public ILogger CreateLogger(string categoryName)
    {
      OsLog osLog;
      lock (LogsLock)
      {
        if (!Logs.TryGetValue(categoryName, out osLog))
        {
          osLog = new OsLog(categoryName);
          Logs.Add(categoryName, osLog);
        }
      }

      // The scope provider is captured when the logger is created, so loggers made before
      // SetScopeProvider keep the no-op provider.
      return new OsLogLogger(categoryName, _filter, _scopeProvider ?? NullExternalScopeProvider.Instance, osLog);
    }

    public void Dispose()
    {
      _scopeProvider = null;

      lock (LogsLock)
      {
        // The cache is static, so disposing of any provider empties it for all of them, and later
        // CreateLogger calls build new OsLog handles.
        Logs.Clear();
      }
    }

    public void SetScopeProvider(IExternalScopeProvider scopeProvider)
    {
      _scopeProvider = scopeProvider;
    }
  }
}
