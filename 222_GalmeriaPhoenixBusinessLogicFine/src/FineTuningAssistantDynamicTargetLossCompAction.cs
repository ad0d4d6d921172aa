/*
 * Simple trimmer action bound to the "DynamicTargetLossCompensation" type; all delta, ordering and
 * limit logic comes from its base class.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;

internal class FineTuningAssistantDynamicTargetLossCompAction : FineTuningAssistantSimpleTrimmerAction
{
    internal FineTuningAssistantDynamicTargetLossCompAction(string id, int delta, ITrimmerValueOrderService trimmerValueOrderService)
        : base(
            id,
            delta,
            "DynamicTargetLossCompensation",
            trimmerValueOrderService)
    {
    }
}
