/*
 * Describes a parameterless action that raises a counter. It sends an empty input map and returns
 * a response that carries only the action name.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.GenericActions;

/// <inheritdoc/>
internal class IncrementDemoCounterAction : IGenericAction
{
    /// <inheritdoc/>
    public string ActionName => IncrementCounterActionName;

    public const string IncrementCounterActionName = "IncrementDemoFlexUserCounter";

    /// <inheritdoc/>
    public IReadOnlyDictionary<string, object> PrepareInputs()
    {
        Dictionary<string, object> inputs = new()
        {};
        return inputs;
    }

    /// <inheritdoc/>
    public IGenericActionResponse CreateResponse(IReadOnlyDictionary<string, object> outputs)
    {
        // The outputs are ignored, so whatever the action returns, the caller learns only that it
        // completed.
        var response = new IncrementDemoCounterResponse();
        return response;
    }
}
