namespace Syrora.OneApp.Module.WatchIntegration.Core.Logs;

/// <summary>
/// Constants of the log lines the watch sends to the app's log.
/// </summary>
internal static class LogConstants
{
    /// <summary>
    /// Put in front of every message that came from the watch.
    /// </summary>
    public const string LogTag = "[Watch] ";
}
