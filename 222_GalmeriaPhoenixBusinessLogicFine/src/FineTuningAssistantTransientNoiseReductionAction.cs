/*
 * Simple trimmer action bound to the "TransientNoiseReduction" type; all delta, ordering and limit
 * logic comes from its base class.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;

internal class FineTuningAssistantTransientNoiseReductionAction : FineTuningAssistantSimpleTrimmerAction
{
    internal FineTuningAssistantTransientNoiseReductionAction(string id, int delta, ITrimmerValueOrderService trimmerValueOrderService)
        : base(
            id,
            delta,
            "TransientNoiseReduction",
            trimmerValueOrderService)
    {
    }
}
