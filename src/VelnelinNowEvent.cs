/*
 * Event body nested in a VelnelinNowEventMessage, with its date kept as an unparsed string.
 */
namespace Velnelin.Cloud.App.RtmClient
{
    public class VelnelinNowEvent
    {
        public string ResourceId { get; set; }
        public string EventDate { get; set; }
        public VelnelinNowEventResourceReference[] References { get; set; }
    }
}
