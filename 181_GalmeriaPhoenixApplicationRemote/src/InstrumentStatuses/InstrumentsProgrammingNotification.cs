/*
 * Notification values describing instrument programming progress.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.InstrumentStatuses;

public enum InstrumentsProgrammingNotification
{
    None,
    Connecting,
    /// <summary>
    /// Value 2 is unused; numbering resumes here, so Synced is 4 and SessionEnding is 10.
    /// </summary>
    Syncing = 3,
    Synced,
    Ready,
    Error,
    Uploading,
    ConnectionError,
    Disconnecting,
    SessionEnding
}
