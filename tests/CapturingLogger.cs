/*
 * Routes every log entry to one callback: the type is both provider and logger, so CreateLogger
 * returns itself for any category, IsEnabled accepts every level, and Log formats the entry before
 * passing level, event id and text on.
 */
using Microsoft.Extensions.Logging;
using System;

namespace Velnelin.Cloud.App.RtmClient.Tests
{
    /// <summary>
    /// Logger and provider that hands each entry's level, event id and message to a test.
    /// </summary>
    internal sealed class CapturingLogger : ILogger, ILoggerProvider
    {
        private readonly Action<LogLevel, EventId, string> _onEntry;

        public CapturingLogger(Action<LogLevel, EventId, string> onEntry)
        {
            _onEntry = onEntry;
        }

        public ILogger CreateLogger(string categoryName) => this;

        /// <summary>
        /// Scopes are not recorded, so scope state never reaches the callback.
        /// </summary>
        public IDisposable BeginScope<TState>(TState state) => null;

        public bool IsEnabled(LogLevel logLevel) => true;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            => _onEntry(logLevel, eventId, formatter(state, exception));

        public void Dispose()
        {
        }
    }
}
