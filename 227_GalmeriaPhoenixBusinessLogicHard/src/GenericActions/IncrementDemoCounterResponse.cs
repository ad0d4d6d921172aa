namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.GenericActions;

/// <inheritdoc/>
internal class IncrementDemoCounterResponse : IGenericActionResponse
{
    /// <inheritdoc/>
    public string ActionName => IncrementDemoCounterAction.IncrementCounterActionName;
}
