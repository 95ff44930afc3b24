/*
 * Forwards each log entry to the LogCallBack of a shared CustomDelegatingLoggerConfiguration. The
 * level is cast to CustomDelegatingLoggerLogLevel, and the formatted text is passed along with the
 * raw state and exception. IsEnabled accepts every level, so nothing is filtered here.
 */
using Microsoft.Extensions.Logging;
using System;

namespace Velnelin.Cloud.App.RtmClient
{
    public class CustomDelegatingLogger : ILogger
    {
        private readonly CustomDelegatingLoggerConfiguration _config;
        public CustomDelegatingLogger(CustomDelegatingLoggerConfiguration config)
        {
            _config = config;
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            // Scopes are not tracked; callers get null instead of a disposable.
            return null;
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            return true;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception,
            Func<TState, Exception, string> formatter)
        {
            // LogCallBack must be set before any entry is logged.
            _config.LogCallBack((CustomDelegatingLoggerLogLevel)logLevel, eventId.Id, eventId.Name, state, exception, formatter(state, exception));
        }
    }
}
