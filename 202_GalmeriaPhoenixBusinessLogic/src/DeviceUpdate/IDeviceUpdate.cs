using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.DeviceUpdate
{
    /// <summary>
    /// Device update status 
    /// </summary>
    [DataContract]
    public enum DeviceUpdateStatus
    {
        /// <summary>
        /// Represents initial status of device update process
        /// </summary>
        [EnumMember]
        Initial,

        /// <summary>
        /// Represents device update has been started.
        /// </summary>
        [EnumMember]
        Started,

        /// <summary>
        /// Represents device update has been completed.
        /// </summary>
        [EnumMember]
        Completed,

        /// <summary>
        /// Represents device update has finalized and closing session.
        /// </summary>
        [EnumMember]
        Finalized,

        /// <summary>
        /// Represents device update was failed.
        /// </summary>
        [EnumMember]
        Failed,
        ApplyUpdateSucceeded = 5,
        BeginSucceeded = 6,
        EndSucceeded = 7,
        // States the hardware-abstraction facade maps from the HAL.
        Unknown = 8, Ok = 9, UpdateInProgress = 10, PrimaryUpdateChecksumInvalid = 11, MaintenanceUpdateChecksumInvalid = 12
    }

    /// <summary>
    /// Represents stage of device update process
    /// </summary>
    [DataContract]
    public enum UpdateStatus
    {
        /// <summary>
        /// Represents device update has been started.
        /// </summary>
        [EnumMember]
        Started,

        /// <summary>
        /// Represents device update has been completed.
        /// </summary>
        [EnumMember]
        Completed,

        /// <summary>
        /// Represents device update was failed.
        /// </summary>
        [EnumMember]
        Failed,
        // States the hardware-abstraction facade maps from the HAL.
        NotStarted = 3, Aborted = 4
    }
}
