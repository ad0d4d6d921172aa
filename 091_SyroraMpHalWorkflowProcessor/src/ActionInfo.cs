/*
 * Holds the data passed to and from a generic action manager. A catalog lists each action with its
 * maps from parameter name to type, a request pairs an action name with input values, and a
 * response pairs it with output values.
 */
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.WorkflowProcessor
{
    public class ActionCatalog
    {
        public ICollection<ActionInfo> Actions { get; private set; }

        public ActionCatalog(ICollection<ActionInfo> actions)
        {
            Actions = actions;
        }
    }

    public class ActionInfo
    {
        public string Name { get; private set; }
        public IReadOnlyDictionary<string, Type> InputParameters { get; private set; }
        public IReadOnlyDictionary<string, Type> OutputParameters { get; private set; }

        public ActionInfo(string name, IReadOnlyDictionary<string, Type> inputParameters, IReadOnlyDictionary<string, Type> outputParameters)
        {
            Name = name;
            // Both parameter maps are required and throw on null, but the name is not checked, so
            // a null name is accepted.
            InputParameters = inputParameters ?? throw new ArgumentNullException(nameof(inputParameters));
            OutputParameters = outputParameters ?? throw new ArgumentNullException(nameof(outputParameters));
        }
    }

    public class ActionRequest
    {
        public string ActionName { get; }
        public IReadOnlyDictionary<string, object> Inputs { get; }

        public ActionRequest(string name, IReadOnlyDictionary<string, object> inputs)
        {
            ActionName = name;
            Inputs = inputs;
        }
    }

    public class ActionResponse
    {
        public string ActionName { get; private set; }
        public IReadOnlyDictionary<string, object> Output { get; private set; }

        public ActionResponse(string actionName, Dictionary<string, object> outputParameters)
        {
            ActionName = actionName;
            // Takes a mutable Dictionary but exposes it only through the read-only interface. The
            // caller still holds a reference to the same instance and can change it.
            Output = outputParameters;
        }
    }
}
