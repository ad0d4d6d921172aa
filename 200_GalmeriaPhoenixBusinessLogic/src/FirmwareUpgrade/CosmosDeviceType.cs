using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade
{
    /// <summary>
    /// Supported types of Cosmos device types
    /// </summary>
    [DataContract]
    public enum CosmosDeviceType
    {
        /// <summary>
        /// Battery Charger
        /// </summary>
        [EnumMember]
        Enlil = 0,

        /// <summary>
        /// Remote Control
        /// </summary>
        [EnumMember]
        Luna = 1,

        // The streaming devices 174's ConnectClip/TvAdapterFirmwareUpgradeViewModel upgrade (own values; 225 parses the product
        // name into this enum, nothing iterates it); 179's HattoriIntegration names the ConnectClip's tab AudioClip
        ConnectClip = 2,
        TvAdapter = 3,
        AudioClip = ConnectClip
    }

    /// <summary>
    /// Upgrade scope
    /// </summary>
    public enum UpgradeScope
    {
        /// <summary>
        /// FW upgrade
        /// </summary>
        FirmwareUpgrade = 0,

        /// <summary>
        /// Price point change
        /// </summary>
        PricePointChange = 1,
        AllApps = 2,
        RecoveryOnly = 3,
        SameFirmware = 4,
        TwsGateway = 5,
        TwsHiHi = 6,
        UpgradeAndPricePointChange = 7,

        // The DemoFlex upgrade session's scope (174's DemoFlex session provider) is the price point change: 225 pushes the
        // DemoFlex package (PushDemoFlexPackageToSession) and backs up/raises the price point only for PricePointChange
        DemoFlex = PricePointChange
    }
}
