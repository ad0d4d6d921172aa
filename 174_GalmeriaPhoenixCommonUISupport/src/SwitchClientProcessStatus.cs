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

    // The names 179's office module uses: a switch the office asked for runs while the status is Requested (the base
    // keeps it until the switch completes); it ends Finished or Canceled.
    InProgress = Requested,
    Completed = Finished,
    Cancelled = Canceled,
}
