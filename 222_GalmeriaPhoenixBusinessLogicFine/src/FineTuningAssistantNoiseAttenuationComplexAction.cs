/*
 * Noise attenuation action fixed to the "NoiseReductionAttenuationInComplex" type; several
 * aggregate noise suppression actions include it as a member.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;

internal class FineTuningAssistantNoiseAttenuationComplexAction : FineTuningAssistantNoiseAttenuationAction
{
    internal FineTuningAssistantNoiseAttenuationComplexAction(string id, int delta, ITrimmerValueOrderService trimmerValueOrderService)
        : base(
            id,
            "NoiseReductionAttenuationInComplex",
            delta,
            trimmerValueOrderService)
    {
    }
}
