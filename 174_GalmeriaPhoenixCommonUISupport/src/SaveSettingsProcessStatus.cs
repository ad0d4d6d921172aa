namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Finished and Canceled are the end states.
/// </summary>
public enum SaveSettingsProcessStatus
{
    Started,

    NoChanges,

    ChangesDetected,

    Finished,
    Canceled,
    // 179's SaveSettingsModule: the dialog closed (Completed, as Finished) or cancelled (Cancelled, as Canceled), no settings
    // changes (Nothing: its "no changes" condition), the check running (Unknown, as Started)
    Completed = Finished,
    Cancelled = Canceled,
    Nothing = NoChanges,
    Unknown = Started,
}
