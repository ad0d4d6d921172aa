/*
 * Aggregate action of type "NoiseSuppressionAndTransition" that groups complex and simple noise
 * attenuation with the beam former transition, all sharing one id and delta.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;
using System.Collections.Generic;

internal class FineTuningAssistantNoiseSuppressionAndTransitionAction : FineTuningAssistantAggregateTrimmerAction
{
    internal FineTuningAssistantNoiseSuppressionAndTransitionAction(
        string id,
        int delta,
        ITrimmerValueOrderService trimmerValueOrderService)
        : base(
            id,
            delta,
            "NoiseSuppressionAndTransition",
            ValidationSimpleActions(
                id,
                delta,
                trimmerValueOrderService),
            trimmerValueOrderService)
    {
    }

    /// <summary>
    /// The three members are yielded lazily, so every lookup by the aggregate rebuilds them. The
    /// first member whose type matches a request answers its limit check.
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

        yield return new FineTuningAssistantBeamFormerNoiseTransitionAction(
            id,
            delta,
            trimmerValueOrderService);
    }
}
