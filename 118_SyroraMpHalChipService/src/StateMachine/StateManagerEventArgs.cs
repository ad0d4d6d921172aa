
namespace Syrora.MpHal.ChipService.StateMachine;

/// <summary>
/// Raised by a chip controller when its state changes, when a connection passes through a
/// transition state, or when a communication error occurred (HasError).
/// </summary>
internal class StateManagerEventArgs : ChipControllerEventArgs
{
    public ChipControllerState NewState { get; set; }

    /// <summary>
    /// Set while connecting or disconnecting; it wins over the state mapped from NewState.
    /// </summary>
    public ConnectionState? TransitionState { get; set; }

    public bool HasError { get; set; }

    public string ErrorId { get; set; }

    public string ErrorMessage { get; set; }

    public bool Recoverable { get; set; }

    public AdditionalErrorInformation AdditionalErrorInformation { get; set; }
}
