/*
 * Session handling after a command; values run 0 to 2, then 4 to 7, leaving 3 unassigned.
 */
namespace Syrora.MpHal.ChipService.ChipCommands
{
    public enum PostExecutionHiSessionBehaviour
    {
        RestoreHiInteractiveSession,
        CloseHiSession,
        KeepHiSession,
        OpenSessionIfClosed = 4,
        Persistent = 5,
        RestoreToPrevious = 6,
        PointerToHiSession = 7,
    }
}
