using System.Runtime.Serialization;

namespace Syrora.MpHal.DeviceUpdateManager;

/// <summary>
///     Device Data update status indicating the current state of the update process
/// </summary>
[DataContract]
public enum DeviceDataUpdateStatus
{
    /// <summary>
    /// These explicit values are part of the data contract, so renumbering or reusing a value
    /// changes how it is serialised.
    /// </summary>
    [EnumMember] None = 0,
    [EnumMember] Initial = 1,
    [EnumMember] UpdatingDeviceDataUpdatePackage = 2,
    [EnumMember] UpdatingDeviceDataUpdatePackageFailed = 3,
    [EnumMember] UpdatedDeviceDataUpdatePackage = 4,
    Unknown,
    NotInUpdateMode,
    UpdateReady,
    ProcessingUpdate,
    Updated,
    Validating,
    Installing,
    Applying,
    Failed,
    Ok = 14,
    Pending = 15,
    UpdateInProgress = 16,
    OperationInProgress = 17,
    OldDeviceData = 18
}
