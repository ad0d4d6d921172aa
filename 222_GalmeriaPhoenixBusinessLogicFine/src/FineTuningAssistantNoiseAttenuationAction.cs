/*
 * Simple trimmer action whose action type is passed in, so that the complex and simple attenuation
 * variants can share one class.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;

internal class FineTuningAssistantNoiseAttenuationAction : FineTuningAssistantSimpleTrimmerAction
{
    internal FineTuningAssistantNoiseAttenuationAction(string id, string typeName, int delta, ITrimmerValueOrderService trimmerValueOrderService)
        : base(id, delta, typeName, trimmerValueOrderService)
    {
    }
}
