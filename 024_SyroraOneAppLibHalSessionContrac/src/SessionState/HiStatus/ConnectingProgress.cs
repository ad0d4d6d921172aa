/*
 * Names connection progress stages, each pinned to an explicit value from 0 to 6.
 */
namespace Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus
{
    public enum ConnectingProgress
    {
        Detecting = 0,
        DetectingLongRunning = 1,
        Connecting = 2,
        NotStarted = 3,
        WaitingToPair = 4,
        Automatic = 5,
        ConnectingLeftAndRight = 6
    }
}
