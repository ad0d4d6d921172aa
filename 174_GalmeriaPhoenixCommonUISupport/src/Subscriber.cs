namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Used when unsubscribing from the represcription module.
/// </summary>
public enum Subscriber
{
    Default,
    StateMachine,
    ViewModel
}
