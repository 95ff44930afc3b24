/*
 * Checks that each of RtmClient's four logging forms (a builder action, a provider, a logger or a
 * CustomDelegatingLoggerConfiguration callback) receives the connection's own entries. Each form
 * gets one start and stop, and every entry is reduced to level, numeric event id, event name and
 * message, so all forms compare alike.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Xunit;

namespace Velnelin.Cloud.App.RtmClient.Tests
{
    public class LoggingTests
    {
        [Theory]
        [InlineData("builder action")]
        [InlineData("provider")]
        [InlineData("logger")]
        [InlineData("delegating configuration")]
        public async Task EachFormGetsTheConnectionsEntriesWithTheirOwnLevel(string form)
        {
            await using var hub = await StandInHub.StartAsync();
            var entries = new ConcurrentQueue<(LogLevel, int, string, string)>();
            var capture = new CapturingLogger((level, eventId, message) => entries.Enqueue((level, eventId.Id, eventId.Name, message)));
            var tenantId = Guid.NewGuid();
            // The casts choose the ILoggerProvider and ILogger overloads, because CapturingLogger
            // implements both and an uncast argument would be ambiguous.
            var client = form switch
            {
                "builder action" => new RtmClient(tenantId, "listener", logging => logging.AddProvider(capture), hub.Url()),
                "provider" => new RtmClient(tenantId, "listener", (ILoggerProvider)capture, hub.Url()),
                "logger" => new RtmClient(tenantId, "listener", (ILogger)capture, hub.Url()),
                _ => new RtmClient(tenantId, "listener", new CustomDelegatingLoggerConfiguration
                {
                    // Entries keep their own level, whatever the configuration holds.
                    LogLevel = CustomDelegatingLoggerLogLevel.Critical,
                    LogCallBack = (level, eventId, eventName, state, exception, message) => entries.Enqueue(((LogLevel)level, eventId, eventName, message))
                }, hub.Url())
            };

            await client.StartListening();
            await client.StopListening();

            // Every form must yield the Started entry with id 44 at Information; for the
            // delegating form, this shows the Critical setting neither filtered out nor relabelled
            // it.
            Assert.Contains((LogLevel.Information, 44, "Started", "HubConnection started."), entries);
        }
    }
}
