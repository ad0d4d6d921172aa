namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

using System.Runtime.Serialization;

/// <summary>
/// Carried by RemSystemStatusChanged.
/// </summary>
[DataContract]
public class RemSystemState
{
    [DataMember]
    public RemConnectionStatus RemConnectionStatus { get; set; }
}

[DataContract]
public enum RemConnectionStatus
{
    [EnumMember]
    Connected,

    [EnumMember]
    Connecting,

    [EnumMember]
    Disconnected,

    [EnumMember]
    Disconnecting,

    [EnumMember]
    ConnectionLost,

    [EnumMember]
    AlreadyRunning,

    [EnumMember]
    Activated
}
