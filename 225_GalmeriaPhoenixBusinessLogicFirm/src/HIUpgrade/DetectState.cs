using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
    /// <summary>
    /// State of detection.
    /// </summary>
    [DataContract]
    internal enum DetectState
    {
        /// <summary>
        /// Detection has started.
        /// </summary>
        [EnumMember]
        Started,

        /// <summary>
        /// Detect has completed.
        /// </summary>
        [EnumMember]
        Completed,

        /// <summary>
        /// Detection has aborted.
        /// </summary>
        [EnumMember]
        Aborted
    }
}
