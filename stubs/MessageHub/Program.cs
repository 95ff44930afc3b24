// Stand-in for the real-time events server, which is not part of this project: a SignalR hub that
// groups its listeners by tenant and subscription, and an endpoint that sends a posted event to
// the listeners of one subscription.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using System.IO;
using System.Threading.Tasks;
using Velnelin.Cloud.App.RtmClient;

namespace MessageHub
{
    public class EventsHub : Hub
    {
        public static string GroupName(object tenantId, object subscriptionId) => $"{tenantId}/{subscriptionId}";

        public override Task OnConnectedAsync()
        {
            var route = Context.GetHttpContext().Request.RouteValues;
            return Groups.AddToGroupAsync(Context.ConnectionId, GroupName(route["tenantId"], route["subscriptionId"]));
        }
    }

    public static class Program
    {
        /// <summary>
        /// Builds the stand-in from its args; it listens where --urls says.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Services.AddSignalR();
            var app = builder.Build();
            app.MapHub<EventsHub>("/messagehub/{tenantId}/{subscriptionId}");
            app.MapPost("/events/{tenantId}/{subscriptionId}", async (string tenantId, string subscriptionId, HttpRequest request, IHubContext<EventsHub> hub) =>
            {
                var body = await new StreamReader(request.Body).ReadToEndAsync();
                await hub.Clients.Group(EventsHub.GroupName(tenantId, subscriptionId)).SendAsync(VelnelinNowModelConstants.MessageMethodName, body);
                return Results.Accepted();
            });
            return app;
        }

        public static void Main(string[] args) => Build(args).Run();
    }
}
