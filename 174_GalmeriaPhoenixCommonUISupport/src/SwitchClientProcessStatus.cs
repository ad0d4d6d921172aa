namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Undefined is 0, the default value.
/// </summary>
public enum SwitchClientProcessStatus
{
    Undefined = 0,

    Requested = 1,
    Finished = 2,
    Canceled = 3,
}
