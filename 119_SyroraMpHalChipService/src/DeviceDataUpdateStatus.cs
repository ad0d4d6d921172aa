using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Describes the current state of the DeviceDataUpdatePackage business logic
    /// </summary>
    [DataContract]
    public enum DeviceDataUpdateStatus
    {
        /// <summary>
        /// Not set.
        /// </summary>
        [EnumMember]
        None = 0,

        /// <summary>
        /// State is being set every time a new DeviceDataUpdatePackage is applied.
        /// </summary>
        [EnumMember]
        Initial = 1,

        /// <summary>
        /// The FP is completing an update. In this state other remote operations than the ApplyActiveDeviceDataUpdatePackageChipCommand
        /// might fail and should therefore be avoided.
        /// </summary>
        [EnumMember]
        UpdatingDeviceDataUpdatePackage = 2,

        /// <summary>
        /// A failure occured while the FP was completing a DeviceDataUpdatePackage.
        /// </summary>
        [EnumMember]
        UpdatingDeviceDataUpdatePackageFailed = 3,

        /// <summary>
        /// The final state in a successful run of the business logic.
        /// </summary>
        [EnumMember]
        UpdatedDeviceDataUpdatePackage = 4,
        // The names the update manager reads the instrument's status under (the instrument reports the values above).
        Unknown = 200,
        NotInUpdateMode = 201,
        UpdateReady = 7,
        ProcessingUpdate = 202,
        Updated = UpdatedDeviceDataUpdatePackage,
        Validating = 10,
        Installing,
        Applying,
        Failed,
    }
}
