/*
 * Opens a SignalR hub connection for one tenant and subscription. Each incoming string message is
 * turned into a VelnelinNowEventMessage with Json.NET and handed to EventCallback, and connection
 * closure is reported through ClosedCallback. The constructors differ only in how logging reaches
 * the connection: either a logging-builder action, or an ILoggerProvider registered as a
 * singleton. A plain ILogger or a delegating configuration is first wrapped in
 * CustomLoggerProvider. StartListening must run before StopListening, because StopListening uses
 * the connection that StartListening builds.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace Velnelin.Cloud.App.RtmClient
{
    public class RtmClient
    {
        public static string VelnelinNowRteRoute = "messagehub";

        private IDisposable _messageEventHandler;
        private HubConnection _connection;
        private readonly string _eventsBaseUrl;
        private readonly Guid _tenantId;
        /// <summary>
        /// The Guid constructors store ToString() of the Guid here, so both kinds of id end up as
        /// the same URL segment.
        /// </summary>
        private readonly string _eventSubscriptionId;
        /// <summary>
        /// Each constructor sets at most one of these two fields, leaving the other null, and
        /// ConfigureLogging checks both before using them.
        /// </summary>
        private readonly ILoggerProvider _loggerProvider;

        private readonly Action<ILoggingBuilder> _loggingBuilderConfigureAction;

        public Action<VelnelinNowEventMessage> EventCallback { get; set; }

        public Action<Exception> ClosedCallback { get; set; }

        public RtmClient(Guid tenantId, string clientId, Action<ILoggingBuilder> loggingBuilderConfigureAction, string eventsBaseUrl = "https://localhost:52599")
        {
            _eventsBaseUrl = eventsBaseUrl;
            _tenantId = tenantId;
            _eventSubscriptionId = clientId;

            _loggingBuilderConfigureAction = loggingBuilderConfigureAction;
        }
        /// <summary>
        /// Passed to HubConnectionBuilder.ConfigureLogging in StartListening, so the provider or
        /// action chosen at construction shapes the connection's logging.
        /// </summary>
        private void ConfigureLogging(ILoggingBuilder logging)
        {
            if (_loggerProvider != null)
                logging.Services.AddSingleton(_loggerProvider);
            if (_loggingBuilderConfigureAction != null)
                _loggingBuilderConfigureAction(logging);
        }

        public RtmClient(Guid tenantId, string clientId, ILoggerProvider loggerProvider, string eventsBaseUrl = "https://localhost:52599")
        {
            _eventsBaseUrl = eventsBaseUrl;
            _tenantId = tenantId;
            _eventSubscriptionId = clientId;
            _loggerProvider = loggerProvider;
        }

        public RtmClient(Guid tenantId, string clientId, ILogger logger, string eventsBaseUrl = "https://localhost:52599")
            : this(tenantId, clientId, new CustomLoggerProvider(logger), eventsBaseUrl)
        {
        }

        public RtmClient(Guid tenantId, string clientId, CustomDelegatingLoggerConfiguration delegatedLoggerConfiguration, string eventsBaseUrl = "https://localhost:52599")
            : this(tenantId, clientId, new CustomLoggerProvider(new CustomDelegatingLogger(delegatedLoggerConfiguration)), eventsBaseUrl)
        {
        }

        public RtmClient(Guid tenantId, Guid eventSubscriptionId, Action<ILoggingBuilder> loggingBuilderConfigureAction, string eventsBaseUrl = "https://localhost:52599")
        {
            _eventsBaseUrl = eventsBaseUrl;
            _tenantId = tenantId;
            _eventSubscriptionId = eventSubscriptionId.ToString();

            _loggingBuilderConfigureAction = loggingBuilderConfigureAction;
        }

        public RtmClient(Guid tenantId, Guid eventSubscriptionId, ILoggerProvider loggerProvider, string eventsBaseUrl = "https://localhost:52599")
        {
            _eventsBaseUrl = eventsBaseUrl;
            _tenantId = tenantId;
            _eventSubscriptionId = eventSubscriptionId.ToString();
            _loggerProvider = loggerProvider;
        }

        public RtmClient(Guid tenantId, Guid eventSubscriptionId, ILogger logger, string eventsBaseUrl = "https://localhost:52599")
            : this(tenantId, eventSubscriptionId, new CustomLoggerProvider(logger), eventsBaseUrl)
        {
        }

        public RtmClient(Guid tenantId, Guid eventSubscriptionId, CustomDelegatingLoggerConfiguration delegatedLoggerConfiguration, string eventsBaseUrl = "https://localhost:52599")
            : this(tenantId, eventSubscriptionId, new CustomLoggerProvider(new CustomDelegatingLogger(delegatedLoggerConfiguration)), eventsBaseUrl)
        {
        }

        /// <summary>
        /// Each call builds a new connection and replaces both _connection and
        /// _messageEventHandler.
        /// </summary>
        public async Task StartListening()
        {
            _connection = new HubConnectionBuilder()
                .WithUrl($"{_eventsBaseUrl}/{VelnelinNowRteRoute}/{_tenantId}/{_eventSubscriptionId}")
                .ConfigureLogging(ConfigureLogging)
                .Build();

            // Keeping the registration lets StopListening unregister the handler by disposing it.
            _messageEventHandler = _connection.On<string>(VelnelinNowModelConstants.MessageMethodName, m => EventHandler(JsonConvert.DeserializeObject<VelnelinNowEventMessage>(m)));
            // Removed again in StopListening before StopAsync, so a deliberate stop does not reach
            // ClosedCallback.
            _connection.Closed += ClosedHandler;

            await _connection.StartAsync();

        }

        public async Task StopListening()
        {
            // _connection is null until StartListening has run.
            _connection.Closed -= ClosedHandler;

            await _connection.StopAsync();

            // Null-conditional, because the registration is never set if StartListening did not
            // run.
            _messageEventHandler?.Dispose();
        }

        private void EventHandler(VelnelinNowEventMessage m)
        {
            if (EventCallback != null)
                EventCallback(m);
        }
        /// <summary>
        /// Matches the Task-returning signature that HubConnection.Closed expects.
        /// </summary>
        private async Task ClosedHandler(Exception error)
        {
            if (ClosedCallback != null)
                ClosedCallback(error);
        }
    }
}
