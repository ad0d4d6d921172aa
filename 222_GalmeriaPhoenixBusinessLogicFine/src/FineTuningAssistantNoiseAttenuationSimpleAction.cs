/*
 * Noise attenuation action fixed to the "NoiseReductionAttenuationInSimple" type; several
 * aggregate noise suppression actions include it as a member.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;

internal class FineTuningAssistantNoiseAttenuationSimpleAction : FineTuningAssistantNoiseAttenuationAction
{
    internal FineTuningAssistantNoiseAttenuationSimpleAction(string id, int delta, ITrimmerValueOrderService trimmerValueOrderService)
        : base(
            id,
            "NoiseReductionAttenuationInSimple",
            delta,
            trimmerValueOrderService)
    {
    }
}
