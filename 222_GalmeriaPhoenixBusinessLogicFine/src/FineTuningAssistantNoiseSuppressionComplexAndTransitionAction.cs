/*
 * Aggregate action of type "NoiseSuppressionComplexAndTransition" pairing complex noise
 * attenuation with the beam former transition under one id and delta.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;
using System.Collections.Generic;

internal class FineTuningAssistantNoiseSuppressionComplexAndTransitionAction : FineTuningAssistantAggregateTrimmerAction
{
    internal FineTuningAssistantNoiseSuppressionComplexAndTransitionAction(
        string id,
        int delta,
        ITrimmerValueOrderService trimmerValueOrderService)
        : base(
            id,
            delta,
            "NoiseSuppressionComplexAndTransition",
            ValidationSimpleActions(
                id,
                delta,
                trimmerValueOrderService),
            trimmerValueOrderService)
    {
    }

    private static IEnumerable<FineTuningAssistantSimpleTrimmerAction> ValidationSimpleActions(
        string id,
        int delta,
        ITrimmerValueOrderService trimmerValueOrderService)
    {

        // Complex attenuation is yielded first and the transition second. The set is rebuilt on
        // each enumeration, so every limit check uses fresh instances.
        yield return new FineTuningAssistantNoiseAttenuationComplexAction(
            id,
            delta,
            trimmerValueOrderService);

        yield return new FineTuningAssistantBeamFormerNoiseTransitionAction(
            id,
            delta,
            trimmerValueOrderService);
    }
}
