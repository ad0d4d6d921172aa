/*
 * Base action attached to a fine-tuning solution. It carries an id, an action type, a service name
 * and per-trimmer data. Its GetDelta throws unless a subclass overrides it.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;

using System;
using System.Collections.Generic;

internal class FineTuningAssistantAction : FineTuningAssistantId
{
    internal FineTuningAssistantAction(string id, string actionType)
        :base(id, string.Empty)
    {
        this.ActionType = actionType;
    }

    internal bool? IsEnabled;

    internal IEnumerable<TrimmerInformation> TrimmerInformation { get; set; }

    internal string ServiceName { get; set; }

    internal string ActionType { get; }

    internal virtual SolutionInformation GetDelta()
    {
        throw new InvalidOperationException("No delta available for the base FineTuningAssistantAction. Use specialized FineTuningAssistantAction instance");
    }
}
