namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Undefined is 0, the default value.
/// </summary>
public enum SwitchModuleProcessStatus
{
    Undefined = 0,

    Requested = 1,
    Finished = 2,
    Canceled = 3,
    // The user confirmed the office's disconnect request (set by the office module)
    Confirmed = 4,
}
