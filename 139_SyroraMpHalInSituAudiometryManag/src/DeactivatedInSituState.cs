/*
 * State after deactivation; it overrides nothing, so each state operation throws.
 */
namespace Syrora.MpHal.InSituAudiometryManager;

internal class DeactivatedInSituState : InSituStateBase
{
    public DeactivatedInSituState(InSituStateBase state) : base(state)
    {
        StateName = "DeactivatedState";
    }
}
