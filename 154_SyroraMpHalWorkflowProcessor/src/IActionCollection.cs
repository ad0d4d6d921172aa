/*
 * A read-only set of action and action-function definitions, with lookup by name either directly
 * or through TryGetAction.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.WorkflowProcessor;

internal interface IActionCollection
{
    IReadOnlyCollection<ActionFunctionDefinition> ActionFunctions { get; }

    IReadOnlyCollection<ActionDefinition> Actions { get; }

    ActionDefinition GetAction(string name);

    bool TryGetAction(string name, out ActionDefinition action);
}
