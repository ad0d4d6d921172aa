/*
 * A serializable record of what detection found about one instrument: its identity, firmware
 * versions, upgrade options and timing, battery state, protection and DemoFlex state. The
 * DataMember Order values, spaced by ten, fix the order in which members are serialized.
 */
using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade
{
    /// <summary>
    /// What the detection found out about one instrument before its firmware upgrade.
    /// </summary>
    [DataContract]
    public class HiDetectionData
    {
        /// <summary>
        /// Every member carries an explicit Order, so the serialized order follows these numbers
        /// and not the member names.
        /// </summary>
        [DataMember(Order = 10)]
        public StrictSide Side { get; set; }

        [DataMember(Order = 20)]
        public DetectionResultCode DetectionResultCode { get; set; }

        [DataMember(Order = 30)]
        public HipcConfiguration HipcConfiguration { get; set; }

        [DataMember(Order = 40)]
        public string Serial { get; set; }

        [DataMember(Order = 50)]
        public string Style { get; set; }

        [DataMember(Order = 60)]
        public string InternalInstrumentModel { get; set; }

        /// <summary>
        /// Generation is a System.Version, unlike the firmware version strings below.
        /// </summary>
        [DataMember(Order = 70)]
        public Version Generation { get; set; }

        /// <summary>
        /// The version shown to the user is a plain string. Comparing it with the Version-typed
        /// values from the cloud requires parsing.
        /// </summary>
        [DataMember(Order = 80)]
        public string FirmwareCurrentVersionForUser { get; set; }

        [DataMember(Order = 90)]
        public string FirmwareNewestVersionForUser { get; set; }

        [DataMember(Order = 100)]
        public string FirmwareNews { get; set; }

        /// <summary>
        /// The versions from the cloud are Version objects and can be compared numerically.
        /// </summary>
        [DataMember(Order = 110)]
        public Version FinalImageVersionFromCloud { get; set; }

        [DataMember(Order = 120)]
        public Version PrimaryAppVersionFromCloud { get; set; }

        [DataMember(Order = 130)]
        public bool UpdateAvailable { get; set; }

        [DataMember(Order = 140)]
        public int EstimatedTimeMonaural { get; set; }

        [DataMember(Order = 150)]
        public int EstimatedTimeBinaural { get; set; }

        [DataMember(Order = 160)]
        public bool SupportsWirelessUpgrade { get; set; }

        [DataMember(Order = 170)]
        public bool HasCorruptedData { get; set; }

        [DataMember(Order = 180)]
        public bool IsRechargeable { get; set; }

        [DataMember(Order = 190)]
        public int BatteryLevel { get; set; }

        [DataMember(Order = 200)]
        public bool IsBatteryLevelSupportedDuringDetection { get; set; }

        /// <summary>
        /// This flag is stored separately from BatteryLevel and BatteryLevelFittingThreshold;
        /// nothing here derives it from them.
        /// </summary>
        [DataMember(Order = 210)]
        public bool IsBatteryLevelTooLowForFitting { get; set; }

        [DataMember(Order = 220)]
        public int BatteryLevelFittingThreshold { get; set; }

        [DataMember(Order = 230)]
        public bool IsBatteryCharging { get; set; }

        [DataMember(Order = 240)]
        public bool IsPasswordProtected { get; set; }

        [DataMember(Order = 250)]
        public bool IsDemoFlexInstrument { get; set; }

        /// <summary>
        /// The counter is nullable, so a missing counter stays distinct from a count of zero.
        /// </summary>
        [DataMember(Order = 260)]
        public uint? DemoFlexCounter { get; set; }

        [DataMember(Order = 270)]
        public SmartSpeakerModuleData SmartSpeakerModuleData { get; set; }
    }
}
