/*
 * Connection state reported through RemSystemStatusChanged.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

using System.Runtime.Serialization;

[DataContract]
public class RemSystemState
{
    [DataMember]
    public RemConnectionStatus RemConnectionStatus { get; set; }
}

/// <summary>
/// Values 0 to 6 and 200 to 202 are [EnumMember] entries. The remaining names are either aliases or
/// in-process-only values.
/// </summary>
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
    Activated,
    /// <summary>
    /// Each alias has its target's number, so for example REM_ACTIVE equals Activated (6).
    /// </summary>
    CONNECTING = Connecting,
    DISCONNECTED = Disconnected,
    DISCONNECTING = Disconnecting,
    REM_CONNECTED = Connected,
    REM_LOST_CONNECTION = ConnectionLost,
    REM_ACTIVE = Activated,
    /// <summary>
    /// REM_FAILED to NotConnected take 7 to 12 and carry no [EnumMember].
    /// </summary>
    REM_FAILED = 7,
    REM_INACTIVE = 8,
    Error = 9,
    Lost = 10,
    Mode1 = 11,
    NotConnected = 12,
    // Names 214's AutoFit half uses.
    ModuleAlreadyRunning = AlreadyRunning, ModuleActivated = Activated, [EnumMember] ModuleIsBusy = 200, [EnumMember] CloseCompleted = 201, [EnumMember] ConnectionAborted = 202,
}
