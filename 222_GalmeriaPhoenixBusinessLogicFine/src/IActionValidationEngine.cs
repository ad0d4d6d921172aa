/*
 * Contract for updating one side's solution states, using validators keyed by action type.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    internal interface IActionValidationEngine
    {
        FineTuningAssistantComplaint[] Validate(FineTuningAssistantComplaint[] data, StrictSide instrumentSide, Sideable<IDictionary<System.Type, IActionValidation>> validatorsByActionType);
    }
}
