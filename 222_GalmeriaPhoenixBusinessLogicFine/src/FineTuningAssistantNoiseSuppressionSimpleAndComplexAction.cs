/*
 * Aggregate action of type "NoiseSuppressionSimpleAndComplex" grouping the complex and simple
 * noise attenuation actions under one id and delta.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;
using System.Collections.Generic;

internal class FineTuningAssistantNoiseSuppressionSimpleAndComplexAction : FineTuningAssistantAggregateTrimmerAction
{
    internal FineTuningAssistantNoiseSuppressionSimpleAndComplexAction(
        string id,
        int delta,
        ITrimmerValueOrderService trimmerValueOrderService)
        : base(
            id,
            delta,
            "NoiseSuppressionSimpleAndComplex",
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

        // Complex attenuation is yielded before simple attenuation. Because the two are distinct
        // types, a limit check for either finds exactly its own member.
        yield return new FineTuningAssistantNoiseAttenuationComplexAction(
            id,
            delta,
            trimmerValueOrderService);

        yield return new FineTuningAssistantNoiseAttenuationSimpleAction(
            id,
            delta,
            trimmerValueOrderService);
    }
}
