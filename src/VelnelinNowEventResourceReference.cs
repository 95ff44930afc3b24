/*
 * One entry of VelnelinNowEvent.References, holding Rel, Href and ResourceId as strings.
 */
namespace Velnelin.Cloud.App.RtmClient
{
    public class VelnelinNowEventResourceReference
    {
        public string Rel { get; set; }
        public string Href { get; set; }
        public string ResourceId { get; set; }
    }
}
