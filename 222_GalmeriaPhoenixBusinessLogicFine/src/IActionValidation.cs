/*
 * Contract for every trimmer validator: return true when the action can be applied.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    internal interface IActionValidation
    {
        bool Validate(FineTuningAssistantAction fineTuningAssistantAction);
    }
}
