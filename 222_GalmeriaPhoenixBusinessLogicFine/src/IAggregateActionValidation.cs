/*
 * A validator built from member validators, each paired with an action type. It also reports
 * unavailable text ids and whether all its members always reject.
 */
using System.Collections.Generic;
using System;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    internal interface IAggregateActionValidation : IActionValidation
    {
        void AddValidator(IActionValidation validator, Type actionType);
        IEnumerable<string> GetUnavailableTextIds(IFineTuningAssistantDataAccessor fineTuningAssistantDataAccessor);
        bool AreAllFalseValidators();
    }
}
