using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
    /// <summary>
    /// Type of register request.
    /// </summary>
    [DataContract]
    public enum RegisterRequestType
    {
        /// <summary>
        /// Upgrade started.
        /// </summary>
        [EnumMember]
        Started,

        /// <summary>
        /// Upgrade ended.
        /// </summary>
        [EnumMember]
        Ended,

        /// <summary>
        /// Upgrade failed.
        /// </summary>
        [EnumMember]
        Failed
    }
}
