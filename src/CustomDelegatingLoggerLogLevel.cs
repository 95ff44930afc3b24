namespace Velnelin.Cloud.App.RtmClient
{
    /// <summary>
    /// Level of a log entry for callers that don't reference Microsoft.Extensions.Logging; follows
    /// LogLevel's order and values, so an entry's level maps onto it by a cast.
    /// </summary>
    public enum CustomDelegatingLoggerLogLevel
    {
        Trace = 0,
        Debug = 1,
        Information = 2,
        Warning = 3,
        Error = 4,
        Critical = 5,
        None = 6
    }
}
