/*
 * Holds the parsed actions and bound action functions for one hardware model and resolves actions
 * by name, ignoring case. GetAction is the throwing form of TryGetAction and builds an error
 * message that lists every action name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Syrora.MpHal.HearingInstrumentCore.Caching;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Uda;
using Syrora.MpHal.MetaxRuntimeModel.Uda.Xml;
using Syrora.MpHal.WorkflowProcessor.Uda;
using Syrora.MpHal.WorkflowProcessor.Xml;

namespace Syrora.MpHal.WorkflowProcessor;

internal class ActionCollection : IActionCollection
{
    public IReadOnlyCollection<ActionDefinition> Actions { get; }

    public IReadOnlyCollection<ActionFunctionDefinition> ActionFunctions { get; }

    internal ActionCollection(IList<ActionDefinition> actionDefinitions, IList<ActionFunctionDefinition> actionsFunctionDefinitions)
    {
        // ReadOnlyCollection wraps the given lists without copying them, so later changes to those
        // lists show through both properties.
        Actions = new ReadOnlyCollection<ActionDefinition>(actionDefinitions ?? throw new ArgumentNullException(nameof(actionDefinitions)));
        ActionFunctions = new ReadOnlyCollection<ActionFunctionDefinition>(actionsFunctionDefinitions ?? throw new ArgumentNullException(nameof(actionsFunctionDefinitions)));
    }

    public ActionDefinition GetAction(string name)
    {
        if (!TryGetAction(name, out ActionDefinition? action))
        {
            // A null name is printed as "null"; for example, asking for "Foo" when the actions are
            // A and B gives "No action named 'Foo' found. Actions available: 'A, B'".
            string error = string.Format(CultureInfo.InvariantCulture, "No action named '{0}' found. Actions available: '{1}'", name ?? "null", string.Join(", ", Actions.Select(a => a.Name)));
            throw new ArgumentException(error, nameof(name));
        }

        return action;
    }

    public bool TryGetAction(string name, out ActionDefinition action)
    {
        // SingleOrDefault throws InvalidOperationException if two actions differ only in case; a
        // null name matches nothing, because Equals(null) returns false.
        action = Actions.SingleOrDefault(a => a.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        return action != null;
    }
}
