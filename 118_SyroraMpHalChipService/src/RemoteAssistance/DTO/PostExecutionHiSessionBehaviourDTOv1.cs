/*
 * Post-execution choices: RestoreHiInteractiveSession, CloseHiSession, or KeepHiSession.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    public enum PostExecutionHiSessionBehaviourDTOv1
    {
        RestoreHiInteractiveSession,
        CloseHiSession,
        KeepHiSession
    }
}
