/*
 * Defines the data-contract records for detected instruments, plus the firmware upgrade status
 * that one of them carries. InstrumentBase holds the chip and port shared by all kinds, and
 * LegacyInstrument, PhoenixCompleteInstrument and PhoenixIncompleteInstrument add their own
 * members. Each type offers Copy, which builds a fresh object of its own runtime type. Each
 * override creates its type with its own members set, then calls the protected CopyTo to fill in
 * the base members. Version and array members are duplicated rather than shared, so a copy can be
 * changed without touching the original.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
// using Galmeria.Phoenix.Communication;

namespace Galmeria.Phoenix.BusinessLogic.DetectedInstruments
{
    /// <summary>
    /// Holds upgrade progress as a string and a flag; PhoenixCompleteInstrument copies it through
    /// Copy, so a copied instrument does not share its status object with the original.
    /// </summary>
    [DataContract]
    public class FirmwareUpgradeStatus
    {        
        /// <summary>
        /// Orders 10 and 20 put UpdateStatus before ActiveUpdate in the serialized form.
        /// </summary>
        [DataMember(Order = 10)]
        public string UpdateStatus { get; set; } 

        [DataMember(Order = 20)]
        public bool ActiveUpdate { get; set; } 

        /// <summary>
        /// Returns a new instance holding both values; a bool and an immutable string need no
        /// deeper copying.
        /// </summary>
        public FirmwareUpgradeStatus Copy()
        {
            var copy = new FirmwareUpgradeStatus
            {
                UpdateStatus = UpdateStatus, 
                ActiveUpdate = ActiveUpdate
            };
            
            return copy;
        }
    }

    /// <summary>
    /// The KnownType attributes let the data contract serializer accept the three derived types
    /// wherever an InstrumentBase is declared, for example in a member typed as the base class.
    /// </summary>
    [DataContract]
    [KnownType(typeof(PhoenixCompleteInstrument))]
    [KnownType(typeof(PhoenixIncompleteInstrument))]
    [KnownType(typeof(LegacyInstrument))]            
    [SessionDataContract]
    public class InstrumentBase
    {
        /// <summary>
        /// Name of the chip, i.e. "BT"
        /// </summary>
        [DataMember(Order = 10)]
        public string Chip { get; set; }

        /// <summary>
        /// Port name like "Right", "Left" or "Both"
        /// </summary>
        [DataMember(Order = 20)]
        public string Port { get; set; }

        /// <summary>
        /// Create a new copy of this instrument
        /// </summary>
        /// <returns></returns>
        public virtual InstrumentBase Copy()
        {
            // Creates a plain base instance; derived classes override Copy so that the copy keeps
            // their runtime type.
            var copy = new InstrumentBase();
            CopyTo(copy);
            return copy;
        }

        /// <summary>
        /// Every Copy override calls this after its object initializer, so only Chip and Port are
        /// set here and derived members are left untouched.
        /// </summary>
        protected void CopyTo(InstrumentBase instrument)
        {
            instrument.Chip = Chip;
            instrument.Port = Port;
        }
    }

    /// <summary>
    /// Holds identification values as unsigned integers, plus core reference and target strings.
    /// Its Copy names every property explicitly, so a new property must be added there too or the
    /// copy will hold that property's default.
    /// </summary>
    [DataContract]
    public class LegacyInstrument : InstrumentBase
    {
        /// <summary>
        /// Chip and Port, which also use Orders 10 and 20, still come first in the serialized form,
        /// because data contract members of a base class precede those of a derived class.
        /// </summary>
        [DataMember(Order = 10)]
        public uint ManufacturerId { get; set; }

        [DataMember(Order = 20)]
        public uint FamilyIdB1 { get; set; }

        [DataMember(Order = 30)]
        public uint FamilyIdB0 { get; set; }

        [DataMember(Order = 40)]
        public uint StyleId { get; set; }

        [DataMember(Order = 50)]
        public uint Options { get; set; }

        [DataMember(Order = 60)]
        public uint Side { get; set; }

        [DataMember(Order = 70)]
        public uint CoreVersion { get; set; }

        [DataMember(Order = 80)]
        public uint CoreRevision { get; set; }

        [DataMember(Order = 90)]
        public string CoreReference { get; set; }

        [DataMember(Order = 100)]
        public string CoreTarget { get; set; }

        [DataMember(Order = 110)]
        public uint Serial { get; set; }

        [DataMember(Order = 120)]
        public uint CountryOfManufacturing { get; set; }

        [DataMember(Order = 130)]
        public uint YearOfManufacturing { get; set; }

        /// <summary>
        /// Create a new copy of this instrument
        /// </summary>
        /// <returns></returns>
        public override InstrumentBase Copy()
        {
            // Every member here is a value type or an immutable string, so plain assignment gives
            // an independent copy.
            var copy = new LegacyInstrument
            {
                CoreReference = CoreReference,
                CoreRevision = CoreRevision, 
                CoreTarget = CoreTarget,
                CoreVersion = CoreVersion,
                CountryOfManufacturing = CountryOfManufacturing,
                FamilyIdB0 = FamilyIdB0,
                FamilyIdB1 = FamilyIdB1,
                ManufacturerId = ManufacturerId,
                Options = Options, 
                Serial = Serial,
                Side = Side,
                StyleId = StyleId,
                YearOfManufacturing = YearOfManufacturing
            };
            // Fills in Chip and Port from the base class; without this call both would stay null
            // in the copy.
            CopyTo(copy);
            return copy;
        }       
    }


    /// <summary>
    /// Carries identity, version, fitting, battery and configuration-support data for one
    /// instrument. Its Copy must be kept in step with this property list, because any property not
    /// named there is left at its default in the copy.
    /// </summary>
    [DataContract]
    public class PhoenixCompleteInstrument : InstrumentBase
    {        
        /// <summary>
        /// IsRequired makes deserialization fail when HipcConfiguration is absent from the incoming
        /// data, unlike the other members here.
        /// </summary>
        [DataMember(Order = 10, IsRequired = true)]
        public HipcConfiguration HipcConfiguration { get; set; }

        [DataMember(Order = 20)]
        public string Serial { get; set; }

        /// <summary>
        /// Version is a reference type, so Copy clones each version member; a null version stays
        /// null in the copy.
        /// </summary>
        [DataMember(Order = 30)]
        public Version FinalImageVersion { get; set; }

        /// <summary>
        /// Orders 35 and 36 fit between 30 and 40, which places both firmware versions after
        /// FinalImageVersion and before FittingSoftwareVersion.
        /// </summary>
        [DataMember(Order = 35)]
        public Version PrimaryAppFirmwareVersion { get; set; }

        [DataMember(Order = 36)]
        public Version MaintenanceAppFirmwareVersion { get; set; }

        [DataMember(Order = 40)]
        public Version FittingSoftwareVersion { get; set; }

        [DataMember(Order = 50)]
        public Version MinimumFittingSoftwareVersion { get; set; }

        [DataMember(Order = 60)]
        public string SoftwareRevisionString { get; set; }

        [DataMember(Order = 70)]
        public bool SupportsWirelessUpgrade { get; set; }

        [DataMember(Order = 80)]
        public FirmwareUpgradeStatus FirmwareUpgradeStatus { get; set; }

        /// <summary>
        /// Identifying a queued firmware update operation and its status. 
        /// If not possible to get the local active queued upgrade UID 
        /// then this will be a random guid.
        /// </summary>
        [DataMember(Order = 90)]
        public Guid FirmwareUpgradeToken { get; set; }

        [DataMember(Order = 100)]
        public uint BatteryLevel { get; set; }

        [DataMember(Order = 120)]
        public Guid FittingId { get; set; }

        [DataMember(Order = 130)]
        public string FittingState { get; set; }

        [DataMember(Order = 140)]
        public string DynamicState { get; set; }

        /// <summary>
        /// Copy duplicates this array with ToArray, so changing one instrument's elements leaves
        /// the other's intact.
        /// </summary>
        [DataMember(Order = 150)]
        public int[] PinCode { get; set; }

        /// <summary>
        /// DateTime is a value type and is copied by assignment; if it is never set, it holds
        /// DateTime.MinValue.
        /// </summary>
        [DataMember(Order = 160)]
        public DateTime PinExpiryDate { get; set; }

        [DataMember(Order = 170)]
        public string SerialCompanion { get; set; }

        [DataMember(Order = 180)]
        public bool InstrumentSupportedByPlatformConfiguration { get; set; }

        [DataMember(Order = 190)]
        public bool BrandSupportedByPlatformConfiguration { get; set; }

        [DataMember(Order = 200)]
        public bool ProductModelSupportedByPlatformConfiguration { get; set; }

        [DataMember(Order = 210)]
        public bool AcousticsSupportedByPlatformConfiguration { get; set; }

        // Companion keys used for BRIC compatibility, to identify any companion across the DFU boundary
        [DataMember(Order = 220)]
        public string ThisCompanionId { get; set; }

        [DataMember(Order = 230)]
        public string OtherCompanionId { get; set; }
        
        [DataMember(Order = 250)]
        public int GainReduction { get; set; }
       
        [DataMember(Order = 260)]
        public string GapDeviceName { get; set; }

        [DataMember(Order = 270)]
        public int FittedOnSide { get; set; }

        [DataMember(Order = 280)]
        public int BrandedProductModelVersion { get; set; }
        
        [DataMember(Order = 290)]
        public uint InternalInstrumentBrand { get; set; }

        [DataMember(Order = 300)]
        public bool IsBatteryLevelSupportedDuringDetection { get; set; }

        [DataMember(Order = 310)]
        public bool IsDemoFlexInstrument { get; set; }

        /// <summary>
        /// For Demo Flex instruments only, this returns a list of possible internal models to chose from for activation
        /// </summary>
        [DataMember(Order = 311)]
        public uint[] DemoFlexPossibleInternalModels { get; set; }

        /// <summary>
        /// For Demo Flex instruments only, this will return the current DemoFlex counter for display purposes
        /// </summary>
        [DataMember(Order = 312)]
        public uint? DemoFlexCounter { get; set; }
        
        /// <summary>
        /// Data of the Smart Speaker module attached to the Instrument, if any
        /// </summary>
        [DataMember(Order = 320)]
        public SmartSpeakerModuleData SmartSpeakerModuleData { get; set; }

        /// <summary>
        /// Cloned in Copy; for an int array, Clone yields a new array with the same elements.
        /// </summary>
        [DataMember(Order = 330)]
        public int[] SetIdentityResolvingKey { get; set; }

        /// <summary>
        /// Branded style name that can be found from one of the properties in
        /// principle we need this because we don't want to expose the properties directly,
        /// because it's control knowledge, but for User a simple style name is required 
        /// to show in the UI.
        /// </summary>
        [DataMember(Order = 340)]
        public string BrandedStyleName { get; set; }
        
        [DataMember(Order = 350)]
        public bool IsBatteryChargingStateSupportedDuringDetection { get; set; }
        [DataMember(Order = 360)]
        public bool IsBatteryCharging { get; set; }

        /// <summary>
        /// Create a new copy of this instrument
        /// </summary>
        /// <returns></returns>
        public override InstrumentBase Copy()
        {
            // Builds the copy member by member. Value types, Guids and strings are assigned,
            // Versions are cloned, and arrays are duplicated. FirmwareUpgradeStatus,
            // HipcConfiguration and SmartSpeakerModuleData go through their own Copy or Clone. The
            // null-conditional operator leaves each of these null in the copy when it is null in
            // the original.
            var copy = new PhoenixCompleteInstrument
            {
                AcousticsSupportedByPlatformConfiguration = AcousticsSupportedByPlatformConfiguration,
                BatteryLevel = BatteryLevel,
                IsBatteryLevelSupportedDuringDetection = IsBatteryLevelSupportedDuringDetection,
                BrandedProductModelVersion = BrandedProductModelVersion,
                BrandSupportedByPlatformConfiguration = BrandSupportedByPlatformConfiguration,
                DynamicState = DynamicState,
                FirmwareUpgradeStatus = FirmwareUpgradeStatus?.Copy(),
                FirmwareUpgradeToken = FirmwareUpgradeToken,
                FinalImageVersion = (Version)FinalImageVersion?.Clone(),
                FittedOnSide = FittedOnSide,
                FittingId = FittingId,
                FittingSoftwareVersion = (Version)FittingSoftwareVersion?.Clone(),
                FittingState = FittingState,
                GainReduction = GainReduction,
                GapDeviceName = GapDeviceName,
                HipcConfiguration = HipcConfiguration?.Copy(),
                InstrumentSupportedByPlatformConfiguration = InstrumentSupportedByPlatformConfiguration,
                InternalInstrumentBrand = InternalInstrumentBrand,                
                MaintenanceAppFirmwareVersion = (Version)MaintenanceAppFirmwareVersion?.Clone(),
                MinimumFittingSoftwareVersion = (Version)MinimumFittingSoftwareVersion?.Clone(),
                OtherCompanionId = OtherCompanionId,

                PinCode = PinCode?.ToArray(),
                PinExpiryDate = PinExpiryDate,
                PrimaryAppFirmwareVersion = (Version)PrimaryAppFirmwareVersion?.Clone(),
                ProductModelSupportedByPlatformConfiguration = ProductModelSupportedByPlatformConfiguration,
                Serial = Serial,
                SerialCompanion = SerialCompanion,                
                SoftwareRevisionString = SoftwareRevisionString,
                SupportsWirelessUpgrade = SupportsWirelessUpgrade,
                ThisCompanionId = ThisCompanionId,
                IsDemoFlexInstrument = IsDemoFlexInstrument,
                DemoFlexCounter = DemoFlexCounter,
                SmartSpeakerModuleData = SmartSpeakerModuleData?.Clone(),
                DemoFlexPossibleInternalModels = (uint[])DemoFlexPossibleInternalModels?.Clone(),
                SetIdentityResolvingKey = (int[])SetIdentityResolvingKey?.Clone(),
                BrandedStyleName = BrandedStyleName,
                IsBatteryChargingStateSupportedDuringDetection = IsBatteryChargingStateSupportedDuringDetection,
                IsBatteryCharging = IsBatteryCharging
            };

            // Sets Chip and Port last, because the object initializer covers only members declared
            // in this class.
            CopyTo(copy);
            return copy;
        }
    }

    /// <summary>
    /// Besides Chip and Port, this carries just a Guid UpgradeId; Guid is a value type, so
    /// assignment copies it.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    public class PhoenixIncompleteInstrument : InstrumentBase
    {
        [DataMember(Order =  10)]
        public Guid UpgradeId { get; set; }

        /// <summary>
        /// Create a new copy of this instrument
        /// </summary>
        /// <returns></returns>
        public override InstrumentBase Copy()
        {
            // Copies UpgradeId here; the following CopyTo adds Chip and Port.
            var copy = new PhoenixIncompleteInstrument
            {
                UpgradeId = UpgradeId
            };
            CopyTo(copy);
            return copy;
        }         
    }
}
