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
        Unknown,
        NotInUpdateMode,
        UpdateReady,
        ProcessingUpdate,
        Updated,
        Validating,
        Installing,
        Applying,
        Failed,
    }
}
