using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.ChipService;

namespace Syrora.MpHal.WorkflowProcessor;

/// <summary>
/// A builder of actions and their parameters that are sent to the iHAL.
/// </summary>
public class ActionRequestBuilder : IActionRequestBuilder
{
    /// <summary>
    /// Tokens start at 1 because AddAction pre-increments. The counter resets in Build.
    /// </summary>
    private int nextToken = 0;
    private readonly Dictionary<int, (string, Dictionary<string, object>)> actions = [];

    /// <summary>
    /// Creates a new instance for the specified action catalog.
    /// </summary>
    /// <param name="catalog">The catalog with actions and their required parameters.</param>
    public ActionRequestBuilder(ActionCatalog catalog)
    {
        this.Catalog = catalog ?? throw new ArgumentNullException(nameof(catalog));
    }

    /// <summary>
    /// Gets the action catalog.
    /// </summary>
    public ActionCatalog Catalog { get; private set; }

    /// <summary>
    /// Configures an action to be sent in the request.
    /// </summary>
    /// <param name="name">The name of the action. Must be defined in the action catalog.</param>
    /// <param name="token">When this method returns, contains a token that should be provided in all subsequent calls to AddParameter 
    /// that are associated with the action. The token can be used to address the action in exceptions.</param>
    public IActionRequestBuilder AddAction(string name, out int token)
    {
        if (string.IsNullOrEmpty(name))
        {
            throw new ArgumentException("The name of the action was not defined", nameof(name));
        }
        // Names must match exactly, case included, unlike lookups in ActionCollection.
        if (this.Catalog.Actions.All(a => a.Name != name))
        {
            throw new InvalidOperationException("The action [" + name + "] is not supported");
        }
        // The same action name may be added more than once, and each addition gets its own token
        // and parameter set.
        token = ++this.nextToken;
        this.actions.Add(token, (name, new Dictionary<string, object>()));
        return this;
    }

    /// <summary>
    /// Configures a parameter for an action. You must first add an action by calling AddAction.
    /// </summary>
    /// <param name="actionToken">Token for the action. Is returned by AddAction.</param>
    /// <param name="parameterName">The name of the parameter. Must be the name of one of the required parameters for the action defined in the action catalog.</param>
    /// <param name="parameterValue">The value of the parameter. Must be of a type according to the corresponding parameter in the action catalog.</param>
    public IActionRequestBuilder AddParameter(int actionToken, string parameterName, object parameterValue)
    {
        if (!this.actions.TryGetValue(actionToken, out var action))
        {
            throw new InvalidOperationException($"The action token [{actionToken}] does not exist");
        }

        if (action.Item2.ContainsKey(parameterName))
        {
            throw new InvalidOperationException("The parameter [" + parameterName + "] is already added for action " + action.Item1);
        }

        // Single throws if the catalog holds duplicate names for this action.
        var actionInputParameters = this.Catalog.Actions.Single(a => a.Name == action.Item1).InputParameters;

        if (actionInputParameters.All(p => p.Key != parameterName))
        {
            var debug = actionInputParameters.Any() ? "Valid parameters are: [" + string.Join(", ", actionInputParameters.Keys) + "]" : "The action expects no input parameters";
            throw new InvalidOperationException($"The input parameter [{parameterName}] is not valid as input to action [{action.Item1}]. \n{debug}");
        }

        // Only the parameter name is checked against the catalog. The value's type is not checked
        // here.
        action.Item2.Add(parameterName, parameterValue);

        return this;
    }

    /// <summary>
    /// Builds an array of ActionRequest that can be included in a ChipCommandStep.
    /// </summary>
    public ActionRequest[] Build()
    {
        var actionRequests = new List<ActionRequest>();

        // Requests follow the dictionary's enumeration order, which is not guaranteed to match
        // insertion order.
        foreach ((string name, Dictionary<string, object> parameters) in actions.Values)
        {
            actionRequests.Add(new ActionRequest(name, parameters));
        }

        // The builder is emptied, so tokens from before Build are no longer valid, and the next
        // action gets token 1 again.
        this.actions.Clear();
        this.nextToken = 0;

        return [.. actionRequests];
    }
}
