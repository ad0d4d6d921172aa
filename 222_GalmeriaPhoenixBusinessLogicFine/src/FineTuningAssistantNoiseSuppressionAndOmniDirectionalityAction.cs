/*
 * Aggregate action of type "NoiseSuppressionAndOmniDirectionality" that groups complex and simple
 * noise attenuation with omni-directionality patterns, all built with this action's id and delta.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;
using System.Collections.Generic;

internal class FineTuningAssistantNoiseSuppressionAndOmniDirectionalityAction : FineTuningAssistantAggregateTrimmerAction
{
    internal FineTuningAssistantNoiseSuppressionAndOmniDirectionalityAction(
        string id,
        int delta,
        ITrimmerValueOrderService trimmerValueOrderService)
        : base(
            id,
            delta,
            "NoiseSuppressionAndOmniDirectionality",
            ValidationSimpleActions(
                id,
                delta,
                trimmerValueOrderService),
            trimmerValueOrderService)
    {
    }

    /// <summary>
    /// Yield order matters, because the aggregate's limit check takes the first contained action
    /// matching the requested type. Each enumeration creates new instances that share the id, delta
    /// and order service.
    /// </summary>
    private static IEnumerable<FineTuningAssistantSimpleTrimmerAction> ValidationSimpleActions(
        string id,
        int delta,
        ITrimmerValueOrderService trimmerValueOrderService)
    {
        yield return new FineTuningAssistantNoiseAttenuationComplexAction(
            id,
            delta,
            trimmerValueOrderService);

        yield return new FineTuningAssistantNoiseAttenuationSimpleAction(
            id,
            delta,
            trimmerValueOrderService);

        yield return new FineTuningAssistantOmniDirectionalityPatternsAction(
            id,
            delta,
            trimmerValueOrderService);
    }
}
