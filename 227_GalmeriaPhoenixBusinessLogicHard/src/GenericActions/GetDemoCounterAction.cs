/*
 * Describes a parameterless action that reads a counter value. It sends an empty input map, then
 * builds a typed response from one named output.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.GenericActions;

/// <inheritdoc/>
internal class GetDemoCounterAction : IGenericAction
{
    /// <inheritdoc/>
    public string ActionName => GetCounterActionName;

    public const string GetCounterActionName = "GetDemoFlexUserCounter";

    /// <inheritdoc/>
    public IReadOnlyDictionary<string, object> PrepareInputs()
    {
        Dictionary<string, object> inputs = new()
        { };
        return inputs;
    }

    /// <inheritdoc/>
    public IGenericActionResponse CreateResponse(IReadOnlyDictionary<string, object> outputs)
    {
        // The cast unboxes, so the output must be a boxed int; a long or string in that slot
        // throws InvalidCastException.
        var response = new GetDemoCounterResponse((int)outputs["CurrentDemoFlexUserCounterValue"]);
        return response;
    }
}
