using System.Runtime.Serialization;

namespace Syrora.MpHal.DeviceUpdateManager;

/// <summary>
///     Write Image status indicating the current state of the update process.
/// </summary>
[DataContract]
public enum UpdateStatus
{
    /// <summary>
    /// These numbers differ from DeviceUpdateStatus, where Completed is 2 and Failed is 4, so the
    /// two enums cannot be cast into each other.
    /// </summary>
    [EnumMember] Started = 0,
    [EnumMember] Completed = 1,
    [EnumMember] Failed = 2,
    Successful = Completed,
    InProgress = Started,
    // States the hardware-abstraction facade maps to Phoenix.
    Idle = 3, Aborted = 4, Finished = Completed, DFU_Finished = 5,
}
