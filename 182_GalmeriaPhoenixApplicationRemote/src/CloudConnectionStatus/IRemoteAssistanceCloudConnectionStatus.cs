namespace Galmeria.Phoenix.Application.RemoteAssistance.CloudConnectionStatus;

/// <summary>
/// Exposes both links separately: this PC to the cloud, and the phone app to the cloud.
/// </summary>
public interface IRemoteAssistanceCloudConnectionStatus
{
    AzureConnectionStatus AzureConnectionStatus { get; }

    PhoneConnectionStatus PhoneConnectionStatus { get; }
}

/// <summary>
/// Represents the connectivity between the hearing care professional's PC (or remote assistance UI) and the cloud.
/// </summary>
public enum AzureConnectionStatus
{
    /// <summary>
    /// Zero is the default, so an unassigned status reads as NotSet rather than Connected.
    /// </summary>
    NotSet = 0,
    Connected = 1,
    Connecting = 2,
    Reconnecting = 3,
    Disconnected = 4,
    Unknown = NotSet,
    DisconnectingOrNotStarted = 5,
    RequestedAndFailed = 6,
    Unstable = 7
}

/// <summary>
/// Represents the connectivity between the HI app and the cloud.
/// </summary>
public enum PhoneConnectionStatus
{
    /// <summary>
    /// Zero is the default, so an unassigned status reads as NotSet.
    /// </summary>
    NotSet = 0,
    Connected = 1,
    Unstable = 2,
    Disconnected = 3,
    Unknown = NotSet,
    CommunicationOn = Connected,
    Connecting = 4
}
