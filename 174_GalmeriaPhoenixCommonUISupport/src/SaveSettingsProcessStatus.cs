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
}
