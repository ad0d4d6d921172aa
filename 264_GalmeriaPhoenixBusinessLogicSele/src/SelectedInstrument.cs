/*
 * Describes a selected instrument: its configuration key, serial number, firmware and app
 * versions, upgrade state, demo settings, speaker module data and branding. The DataContract and
 * DataMember attributes let DataContractSerializer read and write every listed property. Clone
 * builds a new instance whose mutable parts are copied instead of shared.
 */
using Syrora.MpConfig;
using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.SelectionEngine
{
    [DataContract]
    public class SelectedInstrument
    {
        [DataMember]
        public HipcConfiguration InstrumentId { get; set; }

        [DataMember]
        public string SerialNumber { get; set; }

        [DataMember]
        public Version FirmwareVersion { get; set; }

        [DataMember]
        public Version PrimaryAppVersion { get; set; }

        [DataMember]
        public Version MaintenanceAppVersion { get; set; }

        [DataMember]
        public string SoftwareRevision { get; set; }

        [DataMember]
        public bool SupportsWirelessUpgrade { get; set; }

        [DataMember]
        public bool IsInstrumentInFirmwareUpdateProcess { get; set; }

        [DataMember]
        public int BrandedProductModelVersion { get; set; }

        [DataMember]
        public bool IsDemoFlexInstrument { get; set; }

        /// <summary>
        /// May be null; Clone keeps null as null and otherwise copies the array, so the two
        /// instances never share one array.
        /// </summary>
        [DataMember]
        public uint[] DemoFlexPossibleInternalModels { get; set; }

        /// <summary>
        /// Nullable, so a missing counter stays distinct from a counter of zero.
        /// </summary>
        [DataMember]
        public uint? DemoFlexCounter { get; set; }

        [DataMember]
        public SmartSpeakerModuleData SmartSpeakerModuleData { get; set; }

        [DataMember]
        public string InstrumentGeneration { get; set; }

        [DataMember]
        public string BrandedStyleName { get; set; }

        /// <summary>
        /// Versions and strings are reused as they are, since both types are immutable.
        /// InstrumentId is copied through its Copy method with no null check, so calling Clone
        /// while InstrumentId is null throws NullReferenceException. The array is cloned element by
        /// element, and the speaker module data is cloned only when it is present.
        /// </summary>
        public SelectedInstrument Clone()
        {
            return new SelectedInstrument
            {
                FirmwareVersion = FirmwareVersion,
                PrimaryAppVersion = PrimaryAppVersion,
                MaintenanceAppVersion = MaintenanceAppVersion,
                SerialNumber = SerialNumber,
                SoftwareRevision = SoftwareRevision,
                InstrumentId = InstrumentId.Copy(),
                SupportsWirelessUpgrade = SupportsWirelessUpgrade,
                IsInstrumentInFirmwareUpdateProcess = IsInstrumentInFirmwareUpdateProcess,
                BrandedProductModelVersion = BrandedProductModelVersion,
                IsDemoFlexInstrument = IsDemoFlexInstrument,
                DemoFlexPossibleInternalModels = (uint[])DemoFlexPossibleInternalModels?.Clone(),
                DemoFlexCounter = DemoFlexCounter,
                SmartSpeakerModuleData = SmartSpeakerModuleData?.Clone(),
                InstrumentGeneration = InstrumentGeneration,
                BrandedStyleName = BrandedStyleName,
            };
        }
    }
}
