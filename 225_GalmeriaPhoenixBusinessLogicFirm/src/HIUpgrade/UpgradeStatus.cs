using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
    /// <summary>
    /// Status of the upgrade.
    /// </summary>
    [DataContract]
    public enum UpgradeStatus
    {
        /// <summary>
        /// The upgrade has started.
        /// </summary>
        [EnumMember]
        Started,

        /// <summary>
        /// The upgrade completed.
        /// </summary>
        [EnumMember]
        Completed,

        /// <summary>
        /// The upgrade failed.
        /// </summary>
        [EnumMember]
        Failed,

        /// <summary>
        /// The upgrade has not started yet, i.e. just the backup of remote GUID is performed due to e.g. individual price point upgrade check.
        /// </summary>
        [EnumMember]
        Initial,

        /// <summary>
        /// The upgrade is finalized, but might not have succeeded.
        /// It is used to trigger the cloud service to finish up "write once" logic in related to a specific package.
        /// </summary>
        [EnumMember]
        Finalized
    }
}
