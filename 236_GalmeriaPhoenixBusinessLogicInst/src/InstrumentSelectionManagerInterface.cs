/*
 * Defines serializable keys for instrument families and instruments. Both keys compare by value.
 * FamilyKey matches on Name alone. InstrumentKey uses lenient matching: some fields must agree
 * exactly, and many others count as agreeing when either side is empty, zero or null. Its hash
 * code is built only from values that lenient matching requires to agree, so keys that compare
 * equal also hash alike. Anonymize changes the instance it is called on, while Clone returns a
 * separate copy.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

[DataContract]
[DataDictionary.DataDictionary(Type = "Data", DataSensitivity = DataDictionary.Sensitivity.None, Service = "Godzilla")]
public sealed class FamilyKey : IEquatable<FamilyKey>
{
    [DataMember]
    [DataDictionary.DataDictionary(Comment = "Name of Data contents", ValidFrom = "20.2")]
    public string Name { get; set; }

    public override string ToString()
    {
        return Name;
    }

    public bool Equals(FamilyKey other)
    {
        // This == goes through the overloaded operator, which calls object.Equals; that call
        // settles a null side without calling back into this method.
        if(other == null)
        {
            return false;
        }

        // Two null names count as equal, which is consistent with both hashing to 0 below.
        return string.Equals(Name, other.Name);
    }

    public override bool Equals(object obj)
    {
        if(obj == null)
        {
            return false;
        }

        if(ReferenceEquals(this, obj))
        {
            return true;
        }

        if(obj.GetType() != GetType())
        {
            return false;
        }

        return Equals((FamilyKey)obj);
    }

    public override int GetHashCode()
    {
        return Name == null ? 0 : Name.GetHashCode();
    }

    /// <summary>
    /// The static object.Equals call returns true when both sides are null and false when only one
    /// is; otherwise it calls the Equals(object) override.
    /// </summary>
    public static bool operator ==(FamilyKey left, FamilyKey right)
    {
        return Equals(left, right);
    }

    public static bool operator !=(FamilyKey left, FamilyKey right)
    {
        return !Equals(left, right);
    }

    /// <summary>
    /// Strings are immutable, so sharing Name between the copy and the original is harmless.
    /// </summary>
    public FamilyKey Clone()
    {
        return new FamilyKey
        {
            Name = this.Name
        };
    }
}

[DataDictionary.DataDictionary(Type = "Data", DataSensitivity = DataDictionary.Sensitivity.None, Service = "Godzilla")]
[DataContract]
public sealed class InstrumentKey : IEquatable<InstrumentKey>
{
    private const string AnonymizedData = "Anonymised";

    /// <summary>
    /// Names the version-typed configuration property that both the equality check and the hash
    /// code read.
    /// </summary>
    private const string VersionPropertyKey = "ReleasePackageVersion";

    [DataMember]
    [DataDictionary.DataDictionary(Comment = "Name of HI HW family", ValidFrom = "20.2")]
    public FamilyKey Family { get; set; }

    [DataMember]
    [DataDictionary.DataDictionary(Comment = "Data structure for identifying available features and HW in the HI", ValidFrom = "20.2")]
    public HipcConfiguration InstrumentId { get; set; }

    [DataMember]
    [DataDictionary.DataDictionary(Comment = "Serialnumber should be deleted from instrumentkey before sending", DataSensitivity = DataDictionary.Sensitivity.Personal, ValidFrom = "20.2")]
    public string SerialNumber { get; set; }

    [DataMember]
    [DataDictionary.DataDictionary(ValidFrom = "20.2")]
    public string SoftwareRevision { get; set; }

    [DataMember]
    [DataDictionary.DataDictionary(ValidFrom = "20.2")]
    public Int32 BatteryLifeTime { get; set; }

    [DataMember]
    [DataDictionary.DataDictionary(ValidFrom = "20.2")]
    public Version FirmwareVersion { get; set; }

    [DataMember]
    [DataDictionary.DataDictionary(ValidFrom = "20.2")]
    public Version PrimaryAppVersion { get; set; }

    [DataMember]
    [DataDictionary.DataDictionary(ValidFrom = "20.2")]
    public Version MaintenanceAppVersion { get; set; }

    [DataMember]
    [DataDictionary.DataDictionary(ValidFrom = "20.2")]
    public bool SupportsWirelessUpgrade { get; set; }

    [DataMember]
    [DataDictionary.DataDictionary(ValidFrom = "20.2")]
    public bool IsInstrumentInFirmwareUpdateProcess { get; set; }

    [DataMember]
    [DataDictionary.DataDictionary(ValidFrom = "20.2")]
    public int BrandedProductModelVersion { get; set; }

    [DataMember]
    [DataDictionary.DataDictionary(ValidFrom = "24.1")]
    public bool IsDemoFlexInstrument { get; set; }

    [DataMember]
    [DataDictionary.DataDictionary(ValidFrom = "24.1")]
    public uint[] DemoFlexPossibleInternalModels { get; set; }

    [DataMember]
    [DataDictionary.DataDictionary(ValidFrom = "24.2")]
    public uint? DemoFlexCounter { get; set; }

    [DataMember]
    [DataDictionary.DataDictionary(ValidFrom = "24.1")]
    public SmartSpeakerModuleData SmartSpeakerModuleData { get; set; }

    [DataMember]
    [DataDictionary.DataDictionary(ValidFrom = "24.1")]
    public string InstrumentGeneration { get; set; }

    [DataMember]
    [DataDictionary.DataDictionary(ValidFrom = "24.1")]
    public string BrandedStyleName { get; set; }

    /// <summary>
    /// This overwrites non-blank serial numbers on this key and on its smart speaker data in place,
    /// and returns the same instance. Null, empty and whitespace-only values are left alone. Call
    /// Clone first to keep the original. After this runs, two keys that had different serials carry
    /// the same text and so agree on serial.
    /// </summary>
    public InstrumentKey Anonymize()
    {
        if(!string.IsNullOrWhiteSpace(SerialNumber))
        {
            SerialNumber = AnonymizedData;
        }

        if(!string.IsNullOrWhiteSpace(SmartSpeakerModuleData?.SerialNumber))
        {
            SmartSpeakerModuleData.SerialNumber = AnonymizedData;
        }

        return this;
    }

    public static bool operator ==(InstrumentKey left, InstrumentKey right)
    {
        return Equals(left, right);
    }

    public static bool operator !=(InstrumentKey left, InstrumentKey right)
    {
        return !Equals(left, right);
    }

    #region equals and hash properties

    /// <summary>
    /// Each of these string properties must agree exactly for two configurations to match. Only the
    /// first two also feed the hash. Any value added to the hash must stay among the values
    /// compared here.
    /// </summary>
    private static readonly string[] StringPropertyKeys =
    [
        "HIPC.InternalInstrumentModel",
        "HIPC.Style",
        "HIPC.BatterySize",
        "HIPC.FittingLevel",
        "HIPC.AccelerationDetection",
        "HIPC.ControlWheel",
        "HIPC.DAIFMConnector",
        "HIPC.Microphone",
        "HIPC.LED",
        "HIPC.MagnetDetector",
        "HIPC.PhoneCoil",
        "HIPC.PushButton",
        "HIPC.Telecoil",
        "HIPC.NearlinkRadio",
        "HIPC.RemovableSpeaker",
        "HIPC.WirelessRF",
        "HIPC.HearingDeviceType"
    ];

    /// <summary>
    /// Family, the configuration, IsDemoFlexInstrument and the possible internal models must agree
    /// strictly. SupportsWirelessUpgrade, IsInstrumentInFirmwareUpdateProcess and DemoFlexCounter
    /// are never compared.
    /// </summary>
    public bool Equals(InstrumentKey other)
    {
        if(other == null)
        {
            return false;
        }

        // For serial and software revision, a null or empty value on either side acts as a
        // wildcard. For battery life and model version, 0 acts as a wildcard. For the versions,
        // the smart speaker data, the generation and the style name, only null does. For example,
        // battery 0 against 100 matches, but 100 against 120 does not, and a generation of ""
        // against "x" fails. Because of these wildcards, a key with no serial matches two keys
        // whose serials differ from each other.
        return
           Family == other.Family &&
            HipcKeyCompatibleEquals(this.InstrumentId, other.InstrumentId) &&
            (string.IsNullOrEmpty(this.SerialNumber) || string.IsNullOrEmpty(other.SerialNumber) ||
                this.SerialNumber == other.SerialNumber) &&
            (this.BatteryLifeTime == 0 || other.BatteryLifeTime == 0 ||
                this.BatteryLifeTime == other.BatteryLifeTime) &&
            (this.FirmwareVersion == null || other.FirmwareVersion == null ||
                this.FirmwareVersion == other.FirmwareVersion) &&
            (this.PrimaryAppVersion == null || other.PrimaryAppVersion == null ||
                this.PrimaryAppVersion == other.PrimaryAppVersion) &&
            (this.MaintenanceAppVersion == null || other.MaintenanceAppVersion == null ||
                this.MaintenanceAppVersion == other.MaintenanceAppVersion) &&
            (string.IsNullOrEmpty(this.SoftwareRevision) || string.IsNullOrEmpty(other.SoftwareRevision) ||
                this.SoftwareRevision == other.SoftwareRevision) &&
            (this.BrandedProductModelVersion == 0 || other.BrandedProductModelVersion == 0 ||
                this.BrandedProductModelVersion == other.BrandedProductModelVersion) &&
            (this.SmartSpeakerModuleData == null || other.SmartSpeakerModuleData == null ||
                SmartSpeakerModuleData.SimulationDataEqual(this.SmartSpeakerModuleData, other.SmartSpeakerModuleData)) &&
            this.IsDemoFlexInstrument == other.IsDemoFlexInstrument &&
            AreDemoFlexPossibleInternalModelsEqual(this.DemoFlexPossibleInternalModels, other.DemoFlexPossibleInternalModels) &&
            (this.InstrumentGeneration == null || other.InstrumentGeneration == null ||
                string.Equals(this.InstrumentGeneration, other.InstrumentGeneration, StringComparison.InvariantCulture)) &&
            (this.BrandedStyleName == null || other.BrandedStyleName == null ||
                string.Equals(this.BrandedStyleName, other.BrandedStyleName, StringComparison.InvariantCulture));
    }

    /// <summary>
    /// The type check compares exact runtime types, and then the typed overload applies the lenient
    /// rules.
    /// </summary>
    public override bool Equals(object obj)
    {
        if(obj == null)
        {
            return false;
        }

        if(ReferenceEquals(this, obj))
        {
            return true;
        }

        if(obj.GetType() != GetType())
        {
            return false;
        }

        return Equals((InstrumentKey)obj);
    }

    /// <summary>
    /// Only strictly compared values can be hashed, because any wildcard field could differ between
    /// equal keys. Multiplication binds tighter than XOR, so this is (family hash × 397) XOR
    /// configuration hash, and a null family contributes 0.
    /// </summary>
    public override int GetHashCode()
    {
        return
            (Family != null ? Family.GetHashCode() : 0) * 397 ^ HipcKeyCompatibleHashCode(InstrumentId);
    }

    /// <summary>
    /// Both configurations without properties match each other. The listed string properties must
    /// agree exactly, and two absent values count as agreeing. The release package version must
    /// also agree, and two absent versions count as agreeing.
    /// </summary>
    private static bool HipcKeyCompatibleEquals(HipcConfiguration hi1, HipcConfiguration hi2)
    {
        // A null configuration and a configuration whose Properties is null are treated the same.
        var p1 = hi1?.Properties;
        var p2 = hi2?.Properties;

        // If both are missing they match, and if only one is missing they do not.
        if(p1 == null)
        {
            return p2 == null;
        }

        if(p2 == null)
        {
            return false;
        }

        // ReSharper disable LoopCanBeConvertedToQuery
        return StringPropertyKeys.All(key => GetStringProperty(p1, key) == GetStringProperty(p2, key)) &&
               Equals(GetVersionProperty(p1, VersionPropertyKey), GetVersionProperty(p2, VersionPropertyKey));
        // ReSharper restore LoopCanBeConvertedToQuery
    }

    private static int SmartSpeakerCompatibleHashCode(SmartSpeakerModuleData smartSpeakerModule)
    {
        return smartSpeakerModule == null ? 0 : smartSpeakerModule.GetHashCode();
    }

    /// <summary>
    /// Combines internal model, release version and style, which are all values
    /// HipcKeyCompatibleEquals requires to agree. A missing value counts as 0. For example, with
    /// only a style present, the result is 0 × 397 XOR 0, then × 397 XOR the style's hash, which is
    /// just the style's hash.
    /// </summary>
    private static int HipcKeyCompatibleHashCode(HipcConfiguration hi)
    {
        var p = hi?.Properties;

        if(p == null)
        {
            return 0;
        }

        // Each step multiplies the running value by 397 before XORing in the next part, so the
        // same values in different slots give different results.
        var hashCode = GetStringProperty(p, "HIPC.InternalInstrumentModel")?.GetHashCode() ?? 0;
        hashCode = (hashCode * 397) ^ (GetVersionProperty(p, VersionPropertyKey)?.GetHashCode() ?? 0);
        return (hashCode * 397) ^ (GetStringProperty(p, "HIPC.Style")?.GetHashCode() ?? 0);
    }

    /// <summary>
    /// Compares by position: {1,2} does not match {2,1}, and null does not match an empty array,
    /// although the same reference, or null on both sides, always matches.
    /// </summary>
    private bool AreDemoFlexPossibleInternalModelsEqual(uint[] first, uint[] second)
    {
        if(first == second)
        {
            return true;
        }

        if(first == null || second == null)
        {
            return false;
        }

        return first.SequenceEqual(second);
    }

    private static string GetStringProperty(PropertyBase[] properties, string name)
    {
        // Takes the first property with that name. A missing property and one of a non-string type
        // both yield null, so they compare as equal to each other. Callers rule out a null array
        // before calling.
        return Array.Find(properties, p => p.Name == name) is StringProperty property ? property.Value : null;
    }

    private static Version GetVersionProperty(PropertyBase[] properties, string name)
    {
        // System.Version compares by value, and the object.Equals call in the caller treats two
        // nulls as equal.
        return Array.Find(properties, p => p.Name == name) is VersionProperty property ? property.Value : null;
    }

    #endregion

    /// <summary>
    /// Family and the smart speaker data are cloned, and the uint array is copied. Version
    /// instances are immutable, so they are shared between the copy and the original. The copy
    /// keeps the serial number as it is; Anonymize it afterwards if the copy is to leave the
    /// process.
    /// </summary>
    public InstrumentKey Clone()
    {
        return new InstrumentKey
        {
            BatteryLifeTime = this.BatteryLifeTime,
            Family = this.Family?.Clone(),
            FirmwareVersion = this.FirmwareVersion,
            MaintenanceAppVersion = this.MaintenanceAppVersion,
            PrimaryAppVersion = this.PrimaryAppVersion,
            SerialNumber = this.SerialNumber,
            SoftwareRevision = this.SoftwareRevision,
            InstrumentId = this.InstrumentId.Copy(),
            SupportsWirelessUpgrade = this.SupportsWirelessUpgrade,
            IsInstrumentInFirmwareUpdateProcess = this.IsInstrumentInFirmwareUpdateProcess,
            BrandedProductModelVersion = this.BrandedProductModelVersion,
            IsDemoFlexInstrument = this.IsDemoFlexInstrument,
            DemoFlexPossibleInternalModels = (uint[])this.DemoFlexPossibleInternalModels?.Clone(),
            DemoFlexCounter = this.DemoFlexCounter,
            SmartSpeakerModuleData = this.SmartSpeakerModuleData?.Clone(),
            InstrumentGeneration = this.InstrumentGeneration,
            BrandedStyleName = this.BrandedStyleName
        };
    }
}
