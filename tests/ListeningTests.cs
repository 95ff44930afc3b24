/*
 * Checks RtmClient against a hub started for each test. Events of the client's own tenant and
 * subscription reach EventCallback decoded, an event that arrives while EventCallback is null is
 * dropped without stopping later ones, and ClosedCallback runs when the server stops but not after
 * StopListening. Each test awaits a TaskCompletionSource bounded by StandInHub.Timeout, so a
 * missed event fails after ten seconds instead of hanging.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Velnelin.Cloud.App.RtmClient.Tests
{
    public class ListeningTests
    {
        /// <summary>
        /// A null value typed as Action&lt;ILoggingBuilder&gt; selects that constructor overload
        /// for tests that need no log output.
        /// </summary>
        private static readonly Action<ILoggingBuilder> NoLogging = null;

        /// <summary>
        /// The three dollar signs keep single and double braces as literal JSON and interpolate
        /// only triple braces; Event("created", "r1") gives EventType created, ResourceId r1 and
        /// one self reference to /resources/r1.
        /// </summary>
        private static string Event(string type, string resourceId) => $$$"""
            {"EventType":"{{{type}}}","Event":{"ResourceId":"{{{resourceId}}}","References":[{"Rel":"self","Href":"/resources/{{{resourceId}}}"}]}}
            """;

        [Fact]
        public async Task EventsOfItsSubscriptionReachEventCallbackDecoded()
        {
            await using var hub = await StandInHub.StartAsync();
            var tenantId = Guid.NewGuid();
            var subscriptionId = Guid.NewGuid();
            var received = new ConcurrentQueue<VelnelinNowEventMessage>();
            var twoReceived = new TaskCompletionSource();
            var client = new RtmClient(tenantId, subscriptionId, NoLogging, hub.Url())
            {
                EventCallback = m => { received.Enqueue(m); if (received.Count == 2) twoReceived.SetResult(); }
            };
            var receivedByClientId = new TaskCompletionSource<VelnelinNowEventMessage>();
            // Passing the same subscription as a string reaches the same group, because the hub
            // builds group names from the route text.
            var clientById = new RtmClient(tenantId, subscriptionId.ToString(), NoLogging, hub.Url())
            {
                EventCallback = m => receivedByClientId.TrySetResult(m)
            };
            await client.StartListening();
            await clientById.StartListening();

            // Posted to a new subscription of the same tenant, so the assertion that only created
            // and updated arrived also shows this event reached neither client.
            await hub.PostAsync(tenantId, Guid.NewGuid().ToString(), Event("other", "r0"));
            await hub.PostAsync(tenantId, subscriptionId.ToString(), Event("created", "r1"));
            await hub.PostAsync(tenantId, subscriptionId.ToString(), Event("updated", "r2"));
            await twoReceived.Task.WaitAsync(StandInHub.Timeout);

            Assert.Equal(new[] { "created", "updated" }, received.Select(m => m.EventType));
            var second = received.Last();
            Assert.Equal("r2", second.Event.ResourceId);
            Assert.Equal("self", second.Event.References.Single().Rel);
            Assert.Equal("/resources/r2", second.Event.References.Single().Href);
            Assert.Equal("created", (await receivedByClientId.Task.WaitAsync(StandInHub.Timeout)).EventType);
        }

        [Fact]
        public async Task EventCallbackSetAfterStartGetsLaterEvents_OneThatCameWhileNullIsDropped()
        {
            await using var hub = await StandInHub.StartAsync();
            var tenantId = Guid.NewGuid();
            var errors = new ConcurrentQueue<string>();
            var received = new TaskCompletionSource<VelnelinNowEventMessage>();
            RtmClient client = null;
            // Events are handled one by one in order, so the error logged for a payload that is not
            // JSON comes after the event before it was handled with no callback set.
            client = new RtmClient(tenantId, "listener", logging => logging.AddProvider(new CapturingLogger((level, eventId, message) =>
            {
                // Only Error and Critical entries count, so lower-level connection logging doesn't
                // affect the one-error assertion.
                if (level < LogLevel.Error)
                    return;
                errors.Enqueue(message);
                // Set from inside the logger when the non-JSON payload fails, which is after the
                // first event was handled with no callback; ??= keeps any later error from
                // replacing the callback.
                client.EventCallback ??= m => received.SetResult(m);
            })), hub.Url());
            await client.StartListening();

            await hub.PostAsync(tenantId, "listener", Event("dropped", "r0"));
            await hub.PostAsync(tenantId, "listener", "not json");
            await hub.PostAsync(tenantId, "listener", Event("kept", "r1"));

            Assert.Equal("kept", (await received.Task.WaitAsync(StandInHub.Timeout)).EventType);
            Assert.Single(errors);
        }

        [Fact]
        public async Task ClosedCallbackHearsOfAHubStop_NotOfStopListening()
        {
            await using var hub = await StandInHub.StartAsync();
            var tenantId = Guid.NewGuid();
            var stoppedClosed = new TaskCompletionSource<Exception>();
            var stopped = new RtmClient(tenantId, "a", NoLogging, hub.Url()) { ClosedCallback = e => stoppedClosed.SetResult(e) };
            var droppedClosed = new TaskCompletionSource<Exception>();
            var dropped = new RtmClient(tenantId, "b", NoLogging, hub.Url()) { ClosedCallback = e => droppedClosed.SetResult(e) };
            await stopped.StartListening();
            await dropped.StartListening();

            await stopped.StopListening();
            // Stopping the hub drops the remaining connection; the client stopped before must not
            // report it, which the IsCompleted check confirms.
            await hub.StopAsync();

            Assert.NotNull(await droppedClosed.Task.WaitAsync(StandInHub.Timeout));
            Assert.False(stoppedClosed.Task.IsCompleted);
        }
    }
}
