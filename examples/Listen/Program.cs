using System;
using Velnelin.Cloud.App.RtmClient;

// Listens to one subscription, prints its log entries and events, and stops on Enter or end of input.
if (args.Length < 3)
{
    Console.WriteLine("usage: Listen <eventsBaseUrl> <tenantId> <subscriptionId>");
    return;
}

var logging = new CustomDelegatingLoggerConfiguration
{
    LogCallBack = (level, eventId, eventName, state, exception, message) => Console.WriteLine($"[{level}] {eventName}: {message}")
};
var client = new RtmClient(Guid.Parse(args[1]), args[2], logging, args[0])
{
    EventCallback = m =>
    {
        Console.WriteLine($"event {m.EventType}: {m.Event?.ResourceId}");
        foreach (var reference in m.Event?.References ?? Array.Empty<VelnelinNowEventResourceReference>())
            Console.WriteLine($"  {reference.Rel}: {reference.Href}");
    },
    ClosedCallback = error => Console.WriteLine($"closed: {error?.Message}")
};

await client.StartListening();
Console.ReadLine();
await client.StopListening();
