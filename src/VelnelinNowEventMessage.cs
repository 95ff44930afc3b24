/*
 * Shape that RtmClient deserializes each hub message into with Json.NET. All ids and dates are
 * kept as strings, with the event body nested in Event.
 */
namespace Velnelin.Cloud.App.RtmClient
{
    public class VelnelinNowEventMessage
    {
        public string TenantId { get; set; }
        public string NotificationEventId { get; set; }
        public string CorrelationId { get; set; }
        public string NotificationEventSubscriptionId { get; set; }
        public string TransmissionDate { get; set; }
        public string EventType { get; set; }
        public VelnelinNowEvent Event { get; set; }
    }
}
