/*
 * Rejects every action. The type itself is what marks a solution as unavailable rather than merely
 * disabled.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    internal class AlwaysFalseValidator : IActionValidation
    {
        public bool Validate(FineTuningAssistantAction fineTuningAssistantAction)
        {
            return false;
        }
    }
}
