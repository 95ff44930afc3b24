/*
 * Adapts one existing ILogger into an ILoggerProvider, so the logger can be registered where a
 * provider is expected. CreateLogger ignores the category name and returns the same instance every
 * time, so all categories write through that one logger.
 */
using Microsoft.Extensions.Logging;
using System;

namespace Velnelin.Cloud.App.RtmClient
{
    public class CustomLoggerProvider : ILoggerProvider
    {
        private readonly ILogger _logger;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;
        }

        public CustomLoggerProvider(ILogger logger)
        {
            _logger = logger;
        }

        public ILogger CreateLogger(string categoryName)
        {
            return _logger;
        }
    }
}
