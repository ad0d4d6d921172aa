using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumService
{
    /// <summary>
    ///     Upgrade status
    /// </summary>
    [DataContract]
    public enum UpgradeStatus
    {
        /// <summary>
        /// Sent to UpgradeStatusChanged together with a progress value from 0 to 100.
        /// </summary>
        [EnumMember] Started,

        [EnumMember] Completed,

        [EnumMember] Failed,

        // Names the NoahLink Wireless upgrades use.
        Loading = 200,
        Loaded = 201,
        LoadFailed = Failed,
    }
}
