namespace Velnelin.Cloud.App.RtmClient
{
    /// <summary>
    /// Names shared by the message hub and its clients.
    /// </summary>
    public static class VelnelinNowModelConstants
    {
        /// <summary>
        /// Hub method under which each event is sent as a JSON string.
        /// </summary>
        public const string MessageMethodName = "message";
    }
}
