/*
 * Carries the integer counter that GetDemoCounterAction unboxes from the action outputs, tagged
 * with that action's name.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.GenericActions;

/// <inheritdoc/>
internal class GetDemoCounterResponse : IGenericActionResponse
{
    /// <inheritdoc/>
    public string ActionName => GetDemoCounterAction.GetCounterActionName;

    public int UserCounter { get; }

    public GetDemoCounterResponse(int userCounter)
    {
        this.UserCounter = userCounter;
    }
}
