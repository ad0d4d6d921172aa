/*
 * Enumerates six Auracast connection states: two failures, two in progress, connected and paused.
 */
namespace Syrora.OneApp.Module.RemoteControl.Core.Auracast
{
    public enum AuracastUiState
    {
        FailedToJoin,
        FailedToReconnect,
        Connecting,
        Reconnecting,
        Connected,
        Paused
    }
}
