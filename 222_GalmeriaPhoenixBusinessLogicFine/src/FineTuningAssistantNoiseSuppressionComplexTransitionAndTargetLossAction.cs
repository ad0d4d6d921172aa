/*
 * Aggregate action of type "NoiseSuppressionComplexTransitionAndTargetLoss" combining complex
 * noise attenuation, the beam former transition and dynamic target loss compensation under one id
 * and delta.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;
using System.Collections.Generic;

internal class FineTuningAssistantNoiseSuppressionComplexTransitionAndTargetLossAction : FineTuningAssistantAggregateTrimmerAction
{
    internal FineTuningAssistantNoiseSuppressionComplexTransitionAndTargetLossAction(
        string id,
        int delta,
        ITrimmerValueOrderService trimmerValueOrderService)
        : base(
            id,
            delta,
            "NoiseSuppressionComplexTransitionAndTargetLoss",
            ValidationSimpleActions(
                id,
                delta,
                trimmerValueOrderService),
            trimmerValueOrderService)
    {
    }

    /// <summary>
    /// The members are yielded in the order complex attenuation, transition, target loss. The
    /// aggregate picks the first whose type matches a request, and every enumeration builds new
    /// instances with the shared id, delta and order service.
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

        yield return new FineTuningAssistantBeamFormerNoiseTransitionAction(
            id,
            delta,
            trimmerValueOrderService);

        yield return new FineTuningAssistantDynamicTargetLossCompAction(
            id,
            delta,
            trimmerValueOrderService);
    }
}
