using System.Runtime.Serialization;

namespace Syrora.MpHal.DeviceUpdateManager;

/// <summary>
///     Device update status indicating the current state of the update process
/// </summary>
[DataContract]
public enum DeviceUpdateStatus
{
    /// <summary>
    /// Unlike the state names, this has no None member; the default value is Initial.
    /// </summary>
    [EnumMember] Initial = 0,
    [EnumMember] Started = 1,
    [EnumMember] Completed = 2,
    [EnumMember] Finalized = 3,
    /// <summary>
    /// Failed keeps the value 4 even though it comes after Finalized.
    /// </summary>
    [EnumMember] Failed = 4,
    ReadyForUpdate,
    IllegalState,
    UpdateFinished,
    UpdateInProgress,
    TerminatingUpdate,
    // States the hardware-abstraction facade maps to Phoenix.
    Unknown = 10, Ok = 11, PrimaryUpdateChecksumInvalid = 12, MaintenanceUpdateChecksumInvalid = 13,
    FirmwareTransferring = 14
}
