/*
 * Connection status for an instrument that is not connected, with an optional error message.
 */
namespace Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

public sealed class DisconnectedStatus(string? errorMessage = null) : ConnectionStatus
{
    public string? ErrorMessage { get; } = errorMessage;
}
