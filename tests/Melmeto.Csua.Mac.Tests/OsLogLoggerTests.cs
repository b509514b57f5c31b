/*
 * Feeds OsLogLogger each of four levels through a log that records every call. It then checks the
 * level each one maps to and the text the logger writes, including scopes and exceptions.
 */
using System;
using System.Collections.Generic;
using Melmeto.Csua.Mac.Logging;
using Microsoft.Extensions.Logging;
using Xunit;

namespace Melmeto.Csua.Mac.Tests;

public class OsLogLoggerTests
{
    /// <summary>
    /// Enables every level and keeps each call, so the test sees exactly what the logger passed on.
    /// </summary>
    private sealed class RecordingOsLog : IOsLog
    {
        public List<(OsLogLevel Level, string Message)> Lines { get; } = new();

        public bool IsEnabled(OsLogLevel osLogLevel) => true;

        public void Log(OsLogLevel osLogLevel, string message) => Lines.Add((osLogLevel, message));
    }

    [Theory]
    [InlineData(LogLevel.Trace, OsLogLevel.Debug)]
    [InlineData(LogLevel.Information, OsLogLevel.Info)]
    [InlineData(LogLevel.Warning, OsLogLevel.Error)]
    [InlineData(LogLevel.Critical, OsLogLevel.Fault)]
    public void Log_MapsLevelAndWritesMessageScopesThenInnermostException(LogLevel level, OsLogLevel expected)
    {
        var osLog = new RecordingOsLog();
        var scopes = new LoggerExternalScopeProvider();
        var logger = new OsLogLogger("Category", null, scopes, osLog);

        using (logger.BeginScope(new Dictionary<string, object> { ["Account"] = "a@example.com" }))
        {
            logger.Log(level, new EventId(1), "state", new InvalidOperationException("outer", new TimeoutException("inner")),
                (state, _) => $"message {state}");
        }

        var (osLogLevel, message) = Assert.Single(osLog.Lines);
        Assert.Equal(expected, osLogLevel);
        // The message is one text: the formatter output, then each scope's pairs on their own
        // line, then the exception.
        var lines = message.Split(Environment.NewLine);
        Assert.Equal("message state", lines[0]);
        Assert.Equal("  => Account: a@example.com", lines[1]);
        // Of the two exceptions, the inner TimeoutException is the one written, not the outer one.
        Assert.StartsWith("System.TimeoutException: inner", lines[2]);
    }
}
