namespace Galmeria.Phoenix.Application.RemoteAssistance.HearingInstruments;

/// <summary>
/// Provider for the remote assistance UI to get the proper HI state icon to the UI.
/// </summary>
public interface IRemoteAssistanceHearingInstrumentStateProvider
{
    /// <summary>
    /// Gets the actual <see cref="RemoteAssistanceHiConnectionStatus" />es for the left and right ears.
    /// </summary>
    /// <returns>The <see cref="Sideable{RemoteAssistanceHiConnectionStatus}" /> object which contains the proper icons for the given sides.</returns>
    Sideable<RemoteAssistanceHiConnectionStatus> GetActualHiStatuses();
}

/// <summary>
/// The possible hearing instrument states for the remote assistance drop-down list.
/// </summary>
public enum RemoteAssistanceHiConnectionStatus
{
    /// <summary>
    /// No explicit values, so Connected is the default; reordering changes which member a default
    /// value means.
    /// </summary>
    Connected,
    NotDetected,
    NotSet,
    Unknown = NotSet,
    None = NotSet,
    Accessible = 3,
    Inaccessible = 4,
    Unpaired = 5
}
