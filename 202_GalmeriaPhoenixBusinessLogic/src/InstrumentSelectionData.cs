using System;
using System.ComponentModel;
using Galmeria.Phoenix;
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;
using System.Xml.Serialization;
using Galmeria.Phoenix.BusinessLogic.DemoFlex;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Not sealed and has no equality overrides, so instances compare by reference. The DataMember
    /// Order values fix member order on the wire, and gaps such as 95, 211 and 212 slot newer
    /// members between older ones.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.Low, Service = "Godzilla")]
    public class InstrumentSelectionData : IDeepCopy
    {
        /// <summary>
        /// The minimum date, used as the default PIN expiry date.
        /// </summary>
        public static readonly DateTime MinHalDate = new DateTime(2000, 1, 1);

        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentSelectionData"/> class.
        /// </summary>
        public InstrumentSelectionData()
        {
            // Sets the defaults for a new instance. The constructor itself does not run when
            // DataContractSerializer deserializes.
            Initialize();
        }

        /// <summary>
        /// DataContractSerializer creates instances without running the constructor. Without this
        /// hook, members missing from incoming data would stay at default(DateTime) and null
        /// instead of MinHalDate and empty strings.
        /// </summary>
        [OnDeserializing]
        private void InitializeOnDeserializing(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            // An unset expiry reads as MinHalDate (1 Jan 2000), not default(DateTime). Checks for
            // "no expiry" must compare against MinHalDate.
            this.PinExpiryDate = MinHalDate;
            // Companion ids start as empty strings, not null. They can still become null later
            // through the setters or Copy.
            this.ThisCompanionId = string.Empty;
            this.OtherCompanionId = string.Empty;
            // The key stays null unless the incoming data or a caller supplies one.
            this.SetIdentityResolvingKey = null;
        }

        /// <summary>
        /// Order 10 in data contract EPM history. Sanity checked boolean that tells us that we can, reliable, respond
        /// to the <see cref="AcousticsConfiguration"/> data.
        /// </summary>
        [DataMember(Order = 10, IsRequired = true)]
        [DataDictionary(ValidFrom = "20.2")]
        public bool AcousticsVerified { get; set; }

        /// <summary>
        /// Order 20 in data contract EPM history. Contains the actual model and series number and the format type (amongst others).
        /// </summary>
        [DataMember(Order = 20, IsRequired = true)]
        [DataDictionary(ValidFrom = "20.2", Comment = "Data structure for identifying available features and HW in the HI")]
        public HipcConfiguration? InstrumentKey { get; set; }

        /// <summary>
        /// Order 30 in data contract EPM history. Last known PIN code for the HI.
        /// </summary>
        [DataMember(Order = 30)]
        [DataDictionary(ValidFrom ="20.2", Comment = "This piece of data is anonymized before sending, i.e. deleted from sent data", DataSensitivity = Sensitivity.High)]
        public string PinCode { get; set; }

        /// <summary>
        /// Order 40 in data contract EPM history. PIN Code expiry if the HI supports that feature.
        /// </summary>
        [DataMember(Order = 40)]
        [DataDictionary(ValidFrom = "20.2", Comment = "This piece of data is anonymized before sending, i.e. deleted from sent data", DataSensitivity = Sensitivity.High)]
        public DateTime PinExpiryDate { get; set; }

        /// <summary>
        /// Order 50 in data contract EPM history. Mandatory, contains memory related data.
        /// </summary>
        [DataMember(Order = 50, IsRequired = true)]
        [DataDictionary(ValidFrom = "20.2")]
        public ProgramConfiguration? Programs { get; set; }

        /// <summary>
        /// Order 60 in data contract EPM history. The serial number of the HI.
        /// </summary>
        [DataMember(Order = 60)]
        [DataDictionary(ValidFrom = "20.2", Comment = "Serialnumber is deleted from instrumentkey before sending", DataSensitivity=Sensitivity.High)]
        public string? SerialNumber { get; set; }

        /// <summary>
        /// Order 70 in data contract EPM history. Contains the information on one or two BLE devices that the HI is paired with
        /// </summary>
        [DataMember(Order = 70)]
        [DataDictionary(ValidFrom = "20.2")]
        public BlePairedDevice[]? BlePairedDevices { get; set; }

        /// <summary>
        /// Order 80 in data contract EPM history. Contains the serial number of the paired Companion.
        /// </summary>
        [DataMember(Order = 80)]
        [DataDictionary(ValidFrom = "20.2", Comment = "This piece of data is anonymized before sending, i.e. deleted from sent data", DataSensitivity = Sensitivity.High)]
        public string? CompanionSerialNumber { get; set; }

        /// <summary>
        /// Order 90 in data contract EPM history. Contains the BLE Gap layer device name.
        /// </summary>
        [DataMember(Order = 90)]
        [DataDictionary(ValidFrom = "20.2", Comment = "This piece of data is anonymized before sending, i.e. deleted from sent data", DataSensitivity = Sensitivity.High)]
        public string? GapDeviceName { get; set; }

        /// <summary>
        /// Order 95 in data contract EPM history. This is the actual length of the content in HIProperty.DeviceGapName. The value is &lt;= than the allocated buffer
        /// </summary>
        [DataMember(Order = 95)]
        [DataDictionary(ValidFrom = "24.1")]
        public int GapDeviceNameLength { get; set; }

        /// <summary>
        /// The combined PIC version X.Y.Z
        /// </summary>
        [XmlIgnore]
        [DataDictionaryValidateIgnore("XmlIgnore prevents it from being transferred to Godzilla")]
        public Version? FirmwareVersion { get; set; }

        /// <summary>
        /// Order 100 in data contract EPM history. Hearing instrument firmware version, transferred as a string.
        /// </summary>
        [DataMember(Order = 100)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DataDictionary(ValidFrom = "20.2")]
        public string FirmwareVersionProxy
        {
            // FirmwareVersion is XmlIgnore and has no DataMember, so this proxy is the only way it
            // is serialized. Version.ToString emits only the parts that were set: 1.2.3 gives
            // "1.2.3".
            get
            {
                // don't want anyone to accidentally send an empty string
                if (FirmwareVersion != null)
                    return FirmwareVersion.ToString();

                return string.Empty;
            }
            // TryParse returns false for null, empty or malformed input, so a bad value clears
            // FirmwareVersion instead of failing deserialization. "1.2" parses, but "1" does not,
            // because Version needs at least major and minor. The empty string from the getter
            // therefore reads back as null.
            set
            {
                // No check for "null" here as we can receive an none string from another software service than C# - EPM
                if (!Version.TryParse(value, out var version))
                    version = null;
                FirmwareVersion = version;
            }
        }

        /// <summary>
        /// Order 110 in data contract EPM history. Contains how much the in-situ gain reduction is.
        /// </summary>
        [DataMember(Order = 110)]
        [DataDictionary(ValidFrom = "20.2")]
        public int GainReduction { get; set; }

        /// <summary>
        /// Order 120 in data contract EPM history. If the HI "GotPairedTo" a companion, then this property is set to the 
        /// paired Companion instance UID.
        /// </summary>
        [DataMember(Order = 120)]
        [DataDictionary(ValidFrom = "20.2", Comment = "This piece of data is anonymized before sending, i.e. deleted from sent data", DataSensitivity = Sensitivity.High)]
        public string? ThisCompanionId { get; set; }

        /// <summary>
        /// Order 130 in data contract EPM history. If the HI "GotPairedTo" a companion, then the paired Companion Uid is set in the <see cref="ThisCompanionId"/>
        /// property, and THIS property to the other Companion's UID.
        /// </summary>
        /// <seealso cref="ThisCompanionId"/>
        [DataMember(Order = 130)]
        [DataDictionary(ValidFrom = "20.2", Comment = "This piece of data is anonymized before sending, i.e. deleted from sent data", DataSensitivity = Sensitivity.High)]
        public string? OtherCompanionId { get; set; }

        /// <summary>
        /// Order 140 in data contract EPM history. The result from the last completed automatic adaptation.
        /// </summary>
        [DataMember(Order = 140)]
        [DataDictionary(ValidFrom = "20.2")]
        public AutomaticAdaptationInfo? CompletedAutomaticAdaptation { get; set; }

        /// <summary>
        /// Order 150 in data contract EPM history. The software revision in the hearing instrument.
        /// </summary>
        [DataMember(Order = 150)]
        [DataDictionary(ValidFrom = "20.2")]
        public string SoftwareRevision { get; set; }

        /// <summary>
        /// The primary app version from the hearing instrument.
        /// </summary>
        [XmlIgnore]
        [DataDictionaryValidateIgnore("XmlIgnore prevents it from being transferred to Godzilla")]
        public Version? PrimaryAppVersion { get; set; }

        /// <summary>
        /// Order 160 in data contract EPM history. The primary app version from the hearing instrument, transferred as a "versioned string".
        /// </summary>
        /// <remarks>
        /// If equal to <see cref="string.Empty"/>, then the value isn't a valid version.
        /// </remarks>
        /// <seealso cref="PrimaryAppVersion"/>
        [DataMember(Order = 160)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DataDictionary(ValidFrom = "20.2")]
        public string PrimaryAppVersionProxy
        {
            // Same proxy pattern as FirmwareVersionProxy. A null PrimaryAppVersion is sent as an
            // empty string.
            get
            {
                // don't want anyone to accidentally send an empty string
                if (PrimaryAppVersion != null)
                    return PrimaryAppVersion.ToString();

                return string.Empty;
            }
            // Unparseable or missing input leaves PrimaryAppVersion null rather than throwing.
            set
            {
                // No check for "null" here as we can receive an none string from another software service than C# - EPM
                if (!Version.TryParse(value, out var version))
                    version = null;
                PrimaryAppVersion = version;
            }
        }

        /// <summary>
        /// The maintenance software version from the hearing instrument.
        /// </summary>
        [XmlIgnore] 
        [DataDictionaryValidateIgnore("XmlIgnore prevents it from being transferred to Godzilla")]
        public Version? MaintenanceAppVersion { get; set; }

        /// <summary>
        /// Order 170 in data contract EPM history. The maintenance app version from the hearing instrument, transferred as a "versioned string".
        /// </summary>
        /// <remarks>
        /// If equal to <see cref="string.Empty"/>, then the value isn't a valid version.
        /// </remarks>
        /// <seealso cref="MaintenanceAppVersion"/>
        [DataMember(Order = 170)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DataDictionary(ValidFrom = "20.2")]
        public string MaintenanceAppVersionProxy
        {
            // Same proxy pattern. A null MaintenanceAppVersion is sent as an empty string.
            get
            {
                // don't want anyone to accidentally send an empty string
                if (MaintenanceAppVersion != null)
                    return MaintenanceAppVersion.ToString();

                return string.Empty;
            }
            // Unparseable or missing input leaves MaintenanceAppVersion null rather than throwing.
            set
            {
                // No check for "null" here as we can receive an none string from another software service than C# - EPM
                if (!Version.TryParse(value, out var version))
                    version = null;
                MaintenanceAppVersion = version;
            }
        }

        /// <summary>
        /// Order 180 in data contract EPM history. Indicates if the Hi supports wireless updating.
        /// </summary>
        [DataMember(Order = 180)]
        [DataDictionary(ValidFrom = "20.2")]
        public bool SupportsWirelessUpgrade { get; set; }

        /// <summary>
        /// Order 190 in data contract EPM history. Indicates the Instrument is currently in the firmware update process.
        /// </summary>
        [DataMember(Order = 190)]
        [DataDictionary(ValidFrom = "20.2")]
        public bool IsInstrumentInFirmwareUpdateProcess { get; set; }

        /// <summary>
        /// Order 200 in data contract EPM history. The branded product model version of the instrument.
        /// </summary>
        [DataMember(Order = 200)]
        [DataDictionary(ValidFrom = "20.2")]
        public int BrandedProductModelVersion { get; set; }

        /// <summary>
        /// Order 210 in data contract EPM history. Indicates that the instrument is a demo flex instrument.
        /// </summary>
        [DataMember(Order = 210)]
        [DataDictionary(ValidFrom = "24.1")]
        public bool IsDemoFlexInstrument { get; set; }

        /// <summary>
        /// Order 211 in data contract EPM history. Indicates the possible internal model numbers for which a demo flex patch can be installed.
        /// </summary>
        [DataMember(Order = 211)]
        [DataDictionary(ValidFrom = "24.1")]
        public uint[]? DemoFlexPossibleInternalModels { get; set; }

        /// <summary>
        /// Order 212 in data contract EPM history. Indicates the demo flex counter of the instrument.
        /// </summary>
        [DataMember(Order = 212)]
        [DataDictionary(ValidFrom = "24.2")]
        public uint? DemoFlexCounter { get; set; }

        /// <summary>
        /// Order 215 in data contract EPM history. Indicates the current status of the trial period feature for this instrument.
        /// </summary>
        [DataMember(Order = 215)]
        [DataDictionary(ValidFrom = "24.1")]
        public TrialPeriodData? TrialPeriodData { get; set; }

        /// <summary>
        /// Order 220 in data contract EPM history. Indicates the SmartSpeakerModuleData of the instrument.
        /// </summary>
        [DataMember(Order = 220)]
        [DataDictionary(ValidFrom = "24.1")]
        public SmartSpeakerModuleData? SmartSpeakerModuleData { get; set; }

        /// <summary>
        /// Order 230 in data contract EPM history. Indicates the Set IRK of the instrument.
        /// </summary>
        [DataMember(Order = 230)]
        [DataDictionary(ValidFrom = "24.1", Comment = "This piece of data is anonymized before sending, i.e. deleted from sent data", DataSensitivity = Sensitivity.High)]
        public byte[]? SetIdentityResolvingKey { get; set; }

        /// <summary>
        /// Order 240 in data contract EPM history. Indicates the Generation which the instrument's Complete Product Code resolves to.
        /// </summary>
        [DataMember(Order = 240)]
        [DataDictionary(ValidFrom = "24.1")]
        public string? InstrumentGeneration { get; set; }
        
        /// <summary>
        /// Order 250 in data contract EPM history. Indicates the branded instrument style name.
        /// </summary>
        [DataMember(Order = 250)]
        [DataDictionary(ValidFrom = "24.1")]
        public string? BrandedInstrumentStyleName { get; set; }

        /// <summary>
        /// Whether the user may save this instrument's fitting; the connect flow sets it for connected sides.
        /// </summary>
        [IgnoreDataMember]
        [DataDictionaryValidateIgnore("Infrastructure property")]
        public bool SavableByUser { get; set; }

        /// <summary>
        /// Creates a copy (a deep copy) of this
        /// </summary>
        /// <returns></returns>
        public InstrumentSelectionData Copy()
        {
            // new the returnObject
            var returnObject = new InstrumentSelectionData();

            // copy the "normal" autoproperties
            returnObject.InstrumentKey = this.InstrumentKey?.Copy();
            // Every member set by Initialize is overwritten below, so the copy mirrors the source,
            // including null companion ids and a null key.
            returnObject.AcousticsVerified = this.AcousticsVerified;
            returnObject.Programs = this.Programs?.Copy();
            returnObject.PinCode = this.PinCode;
            returnObject.PinExpiryDate = this.PinExpiryDate;
            returnObject.SerialNumber = this.SerialNumber;
            returnObject.SoftwareRevision = this.SoftwareRevision;
            returnObject.CompanionSerialNumber = this.CompanionSerialNumber;
            returnObject.GapDeviceName = this.GapDeviceName;
            returnObject.GapDeviceNameLength = this.GapDeviceNameLength;
            // The Version instance is shared, not cloned. Version is immutable, so sharing cannot
            // leak changes between copies.
            returnObject.FirmwareVersion = this.FirmwareVersion;
            returnObject.GainReduction = this.GainReduction;
            returnObject.ThisCompanionId = this.ThisCompanionId;
            returnObject.OtherCompanionId = this.OtherCompanionId;
            returnObject.CompletedAutomaticAdaptation = this.CompletedAutomaticAdaptation?.Copy();
            returnObject.PrimaryAppVersion = this.PrimaryAppVersion;
            returnObject.MaintenanceAppVersion = this.MaintenanceAppVersion;
            returnObject.SupportsWirelessUpgrade = this.SupportsWirelessUpgrade;
            returnObject.IsInstrumentInFirmwareUpdateProcess = this.IsInstrumentInFirmwareUpdateProcess;
            returnObject.BrandedProductModelVersion = this.BrandedProductModelVersion;
            returnObject.IsDemoFlexInstrument = this.IsDemoFlexInstrument;
            returnObject.DemoFlexCounter = this.DemoFlexCounter;
            // Array Clone is shallow, but the elements are uint values, so the copied array is
            // fully independent.
            returnObject.DemoFlexPossibleInternalModels = (uint[]?)this.DemoFlexPossibleInternalModels?.Clone();
            returnObject.TrialPeriodData = this.TrialPeriodData?.Clone();
            returnObject.SmartSpeakerModuleData = this.SmartSpeakerModuleData?.Clone();
            // The key bytes are cloned so that changing one instance's key array never alters the
            // other's.
            returnObject.SetIdentityResolvingKey = (byte[]?)this.SetIdentityResolvingKey?.Clone();
            returnObject.InstrumentGeneration = this.InstrumentGeneration;
            returnObject.BrandedInstrumentStyleName = this.BrandedInstrumentStyleName;
            returnObject.SavableByUser = this.SavableByUser;
            
            // copy members that are arrays and possibly null
            // BlePairedDevices
            if (this.BlePairedDevices != null)
            {
                // Same rank restriction as the acoustics copy: only one-dimensional arrays are
                // copied.
                var blePairedDevicesRank = BlePairedDevices.Rank;
                if (blePairedDevicesRank == 1)
                {
                    // one dimensional arrays are easier to handle than multidim.
                    // we "only" have to Copy every element within the array and put in in the new array object
                    returnObject.BlePairedDevices = new BlePairedDevice[BlePairedDevices.Length];
                    for (var i = 0; i < BlePairedDevices.Length; i++)
                    {
                        // Null entries stay null at their index, and non-null devices are copied,
                        // not shared.
                        if (BlePairedDevices[i] != null)
                            returnObject.BlePairedDevices[i] = BlePairedDevices[i].Copy();
                    }
                }
                else
                {
                    // Thrown before returnObject is returned, so callers never receive a copy with
                    // BlePairedDevices missing.
                    throw new NotSupportedException("Deep Copy implementation does not support more than one array dimension here!");
                }
            }

            // done
            return returnObject;
        }

        /// <summary>
        /// Callers holding only IDeepCopy get the same deep copy as typed callers.
        /// </summary>
        object IDeepCopy.Copy()
        {
            return Copy();
        }
    }
}
