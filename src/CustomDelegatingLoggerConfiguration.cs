/*
 * Settings shared with CustomDelegatingLogger. Its Log passes LogCallBack the level, event id,
 * event name, state, exception and formatted message, in that order.
 */
using System;

namespace Velnelin.Cloud.App.RtmClient
{
    public class CustomDelegatingLoggerConfiguration
    {
        public CustomDelegatingLoggerLogLevel LogLevel { get; set; }
        public Action<CustomDelegatingLoggerLogLevel, int, string, object, Exception, string> LogCallBack { get; set; }

    }
}
