/*
 * Aggregate action of type "NoiseSuppressionSimpleAndTargetLoss" pairing simple noise attenuation
 * with dynamic target loss compensation under one id and delta.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;
using System.Collections.Generic;

internal class FineTuningAssistantNoiseSuppressionSimpleAndTargetLossAction : FineTuningAssistantAggregateTrimmerAction
{
    internal FineTuningAssistantNoiseSuppressionSimpleAndTargetLossAction(
        string id,
        int delta,
        ITrimmerValueOrderService trimmerValueOrderService)
        : base(
            id,
            delta,
            "NoiseSuppressionSimpleAndTargetLoss",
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

        // Only simple attenuation and target loss compensation are yielded, so a limit check
        // requesting complex attenuation makes the aggregate's First call throw.
        yield return new FineTuningAssistantNoiseAttenuationSimpleAction(
            id,
            delta,
            trimmerValueOrderService);

        yield return new FineTuningAssistantDynamicTargetLossCompAction(
            id,
            delta,
            trimmerValueOrderService);
    }
}
