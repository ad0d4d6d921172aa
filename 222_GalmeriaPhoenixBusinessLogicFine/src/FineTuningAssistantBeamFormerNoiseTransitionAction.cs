/*
 * Simple trimmer action fixed to the "BeamFormerAndNoiseReductionTransition" type, which keys its
 * value order; it adds no behaviour of its own.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;

internal class FineTuningAssistantBeamFormerNoiseTransitionAction : FineTuningAssistantSimpleTrimmerAction
{
    internal FineTuningAssistantBeamFormerNoiseTransitionAction(string id, int delta, ITrimmerValueOrderService trimmerValueOrderService)
        : base(
            id,
            delta,
            "BeamFormerAndNoiseReductionTransition",
            trimmerValueOrderService)
    {
    }
}
