/*
 * Test helpers: StartAsync builds the hub app on port 0 so the OS picks a free loopback port, Url
 * reads the bound address back, and PostAsync sends an event through the hub's POST endpoint.
 */
using Microsoft.AspNetCore.Builder;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Velnelin.Cloud.App.RtmClient.Tests
{
    /// <summary>
    /// Starts the stand-in hub of stubs/MessageHub on a free loopback port and posts events to it.
    /// </summary>
    internal static class StandInHub
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        public static async Task<WebApplication> StartAsync()
        {
            var app = MessageHub.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await app.StartAsync();
            return app;
        }

        /// <summary>
        /// Valid only after StartAsync, when Urls holds the bound address instead of port 0.
        /// </summary>
        public static string Url(this WebApplication hub) => hub.Urls.First();

        public static async Task PostAsync(this WebApplication hub, Guid tenantId, string subscriptionId, string json)
        {
            using var http = new HttpClient();
            var response = await http.PostAsync($"{hub.Url()}/events/{tenantId}/{subscriptionId}", new StringContent(json));
            // The endpoint returns 202 Accepted only after its SendAsync completes, so a failed
            // post fails the test here.
            Assert.Equal(HttpStatusCode.Accepted, response.StatusCode);
        }
    }
}
