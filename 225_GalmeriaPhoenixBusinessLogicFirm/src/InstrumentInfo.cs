/*
 * Gathers an instrument's upgrade-relevant identity and version data from either of two source
 * types into one snapshot, so later code can treat both sources the same way. Every property has a
 * private setter, so its value is fixed once the constructor has run. The static From methods only
 * wrap the two constructors.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    public class InstrumentInfo
    {
        public bool SupportsWirelessUpgrade { get; private set; }

        public string Serial { get; private set; }

        public HipcConfiguration HipcConfiguration { get; private set; }

        public int BrandedProductModelVersion { get; private set; }

        public Version FirmwareVersion { get; private set; }

        public Version PrimaryAppVersion { get; private set; }

        public Version MaintenanceAppVersion { get; private set; }

        public Guid FirmwareUpgradeToken { get; private set; }

        public uint[] DemoFlexPossibleInternalModels { get; private set; }

        /// <summary>
        /// Built from selection data. FirmwareUpgradeToken is not assigned here and keeps the
        /// default Guid.Empty.
        /// </summary>
        public InstrumentInfo(InstrumentSelectionData instrument)
        {
            this.SupportsWirelessUpgrade = instrument.SupportsWirelessUpgrade;
            this.Serial = instrument.SerialNumber;
            this.HipcConfiguration = instrument.InstrumentKey;
            this.BrandedProductModelVersion = instrument.BrandedProductModelVersion;
            this.FirmwareVersion = instrument.FirmwareVersion;
            this.PrimaryAppVersion = instrument.PrimaryAppVersion;
            this.MaintenanceAppVersion = instrument.MaintenanceAppVersion;
            // Only the array reference is assigned, so this object and the source share one array,
            // and later changes to its elements show through.
            this.DemoFlexPossibleInternalModels = instrument.DemoFlexPossibleInternalModels;
        }

        /// <summary>
        /// Built from a complete instrument. FirmwareVersion comes from FinalImageVersion, the two
        /// app versions come from the properties named ...FirmwareVersion, and the upgrade token is
        /// copied.
        /// </summary>
        public InstrumentInfo(PhoenixCompleteInstrument instrument)
        {
            this.SupportsWirelessUpgrade = instrument.SupportsWirelessUpgrade;
            this.Serial = instrument.Serial;
            this.HipcConfiguration = instrument.HipcConfiguration;
            this.BrandedProductModelVersion = instrument.BrandedProductModelVersion;
            this.FirmwareVersion = instrument.FinalImageVersion;
            this.PrimaryAppVersion = instrument.PrimaryAppFirmwareVersion;
            this.MaintenanceAppVersion = instrument.MaintenanceAppFirmwareVersion;
            this.FirmwareUpgradeToken = instrument.FirmwareUpgradeToken;
            this.DemoFlexPossibleInternalModels = instrument.DemoFlexPossibleInternalModels;
        }

        public static InstrumentInfo FromInstrumentSelecion(InstrumentSelectionData instrument)
        {
            return new InstrumentInfo(instrument);
        }

        public static InstrumentInfo FromPhoenixInstrument(PhoenixCompleteInstrument instrument)
        {
            return new InstrumentInfo(instrument);
        }
    }
}
