namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Update procedure state.
    /// </summary>
    public enum DeviceDataUpdateStatus
    {
        /// <summary>
        /// None
        /// </summary>
        [EnumMember]
        None,

        /// <summary>
        /// Update procedure started.
        /// </summary>
        [EnumMember]
        Initial,

        /// <summary>
        /// Device data update package has been updated.
        /// </summary>
        [EnumMember]
        UpdatedDeviceDataUpdatePackage,

        /// <summary>
        /// Currently updating device data update package.
        /// </summary>
        [EnumMember]
        UpdatingDeviceDataUpdatePackage,

        /// <summary>
        /// Device data updating failed.
        /// </summary>
        [EnumMember]
        UpdatingDeviceDataUpdatePackageFailed,
        Fatal,
        Start = UpdatingDeviceDataUpdatePackage,
        Success = UpdatedDeviceDataUpdatePackage,
        UpdateOk = UpdatedDeviceDataUpdatePackage,
        Fail = UpdatingDeviceDataUpdatePackageFailed,
        Ok = 6,
        Pending = 7,
        PackageConsumptionStarted = 8,
        OperationInProgress = 9,
        OldDeviceData = 10,
        Completed = UpdatedDeviceDataUpdatePackage,
        Failed = UpdatingDeviceDataUpdatePackageFailed
    }
}
