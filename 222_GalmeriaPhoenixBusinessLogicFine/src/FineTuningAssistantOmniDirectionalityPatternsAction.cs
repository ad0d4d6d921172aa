/*
 * Simple trimmer action fixed to the "OmniDirectionalityPatterns" type; it serves on its own or as
 * a member of an aggregate noise suppression action.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;

internal class FineTuningAssistantOmniDirectionalityPatternsAction : FineTuningAssistantSimpleTrimmerAction
{
    internal FineTuningAssistantOmniDirectionalityPatternsAction(string id, int delta, ITrimmerValueOrderService trimmerValueOrderService)
        : base(
            id,
            delta,
            "OmniDirectionalityPatterns",
            trimmerValueOrderService)
    {
    }
}
