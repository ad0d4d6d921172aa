/*
 * Turns a client's profile into a versioned persisted record and loads it back into session data.
 * ClientProfile holds the demographic, audiometric, real-ear and print data, and its constructor
 * stamps class version 8.1. ClientProfileHandler is exported as a singleton IDataItemHandler for
 * the ClientProfile data type. Its Create method takes values out of sessionData.ClientData, and
 * SetToSession writes them back, filling defaults and upgrading zero input-level values in place.
 * HandleVersion decides which stored major versions are accepted, and for version 0 it rewrites
 * the raw XML before the item is read.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.BusinessLogic.TechnicalSupervision;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

// ReSharper disable InconsistentNaming

namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    /// <summary>
    /// The XmlInclude list tells XmlSerializer about each derived type it may meet in this graph,
    /// so instances of those types can be written and read through base-typed members.
    /// </summary>
    [DataContract]
    [XmlInclude(typeof(ClientProfile))]
    [XmlInclude(typeof(FittingData))]
    [XmlInclude(typeof(SelectionData))]
    [XmlInclude(typeof(RemoteControl))]
    [XmlInclude(typeof(StringProperty))]
    [XmlInclude(typeof(VersionProperty))]
    [XmlInclude(typeof(BooleanProperty))]
    [XmlInclude(typeof(IntProperty))]
    [XmlInclude(typeof(DoubleProperty))]
    [XmlInclude(typeof(DateTimeProperty))]
    [XmlInclude(typeof(MatrixDoubleProperty))]
    [XmlInclude(typeof(MatrixIntProperty))]
    [XmlInclude(typeof(SpectrumProperty))]
    [XmlInclude(typeof(VectorIntProperty))]
    [XmlInclude(typeof(UIntProperty))]
    [XmlInclude(typeof(VectorDoubleProperty))]
    [XmlInclude(typeof(VectorStringProperty))]
    public class ClientProfile : PersistentData
    {
        /// <summary>
        /// SetToSession reads this member only when NewSocialClient is null, and Create never sets
        /// it, so it is filled only when a stored profile already contains it.
        /// </summary>
        [DataMember(Order = 10)]
        public SocialClient SocialClient { get; set; }
        
        /// <summary>
        /// Create writes the session's social client here, and SetToSession prefers it over
        /// SocialClient.
        /// </summary>
        [DataMember(Order = 13)]
        public SocialClient NewSocialClient { get; set; }

        [DataMember(Order = 15)]
        public TechnicalData TechnicalData { get; set; }

        [DataMember(Order = 20)]
        public int AgeInMonths { get; set; }

        [DataMember(Order = 30)]
        public GenderId Gender { get; set; }

        [DataMember(Order = 40)]
        public string FittingRationaleId { get; set; }

        [DataMember(Order = 50)]
        public Sideable<ClientExperience> Experience { get; set; }

        /// <summary>
        /// When a loaded profile has no value here, SetToSession puts a Left and Right entry into
        /// the session with both data origins set to the manufacturer defaults.
        /// </summary>
        [DataMember(Order = 60)]
        public Sideable<RealEarData> RealEarData { get; set; }

        [DataMember(Order = 70)]
        public LanguageCategoryId LanguageCategory { get; set; }

        /// <summary>
        /// Stored with the profile, but in the session it lives on FittingControlState rather than
        /// on ClinicalPatient.
        /// </summary>
        [DataMember(Order = 80)]
        public FittingMode FittingMode { get; set; }

        [DataMember(Order = 90)]
        public Sideable<AudiogramSet> MeasuredAudiograms { get; set; }

        [DataMember(Order = 100)]
        public Audiometry Audiometry { get; set; }

        [DataMember(Order = 110)]
        public Sideable<AutoFitPrintData> AutoFitPrintData { get; set; }

        [DataMember(Order = 120)]
        public string LanguageCode { get; set; }

        [DataMember(Order = 130)]
        public Spectrum ABRCorrections { get; set; }

        [DataMember(Order = 140)]
        public InSituAudiometryData InSituAudiometry { get; set; }

        [DataMember(Order = 150)]
        public VerifitPrintData VerifitPrintData { get; set; }

        [DataMember(Order = 160)]
        public Sideable<bool> HasSSD { get; set; }

        [DataMember(Order = 170)]
        public Sideable<SpeechmappingPrintData> SpeechmappingPrintData { get; set; }

        [DataMember(Order = 180)]
        public Sideable<bool> IsBCAudiogramExcluded { get; set; }

        [DataMember(Order = 190)]
        public AudibleContrastThresholdData AudibleContrastThreshold { get; set; }

        [DataMember(Order = 200)]
        public PersonalizationMethod SelectedPersonalizationMethod { get; set; }

        /// <summary>
        /// DataMember Order fixes the sequence in which the data contract serializer writes
        /// members, so new members take an Order above 210.
        /// </summary>
        [DataMember(Order = 210)]
        public ClientConsentBase[] ClientConsents { get; set; }

        /// <summary>
        /// HandleVersion accepts stored major versions 0 through 8, so 8 is the highest version it
        /// takes.
        /// </summary>
        private const int MajorVersion = 8;
        private const int MinorVersion = 1;

        public ClientProfile()
        {
            // Every new instance is stamped 8.1, so a profile produced by Create is persisted with
            // the current version.
            ClassVersion = new PersistentDataVersion { MajorVersion = MajorVersion, MinorVersion = MinorVersion };
        }
    }

    /// <summary>
    /// The handler keeps no instance state and only uses static helpers, so the single shared
    /// instance can serve every call.
    /// </summary>
    [Export(typeof(IDataItemHandler), IsSingleton = true)]
    internal sealed class ClientProfileHandler : IDataItemHandler
    {
        /// <summary>
        /// HandleVersion also checks each item's DataType against this value before it accepts the
        /// item.
        /// </summary>
        public DataItemType SupportedDataType => DataItemType.ClientProfile;

        /// <summary>
        /// Returns null when the session has no ClientData, and otherwise returns a one-element
        /// array. If ClinicalPatient is null, only the social and technical data are set, and every
        /// other member keeps its default, including FittingSoftwareVersion.
        /// </summary>
        public PersistentData[] Create(BusinessLogic.SessionData sessionData)
        {
            if (sessionData.ClientData != null)
            {
                var result = new ClientProfile
                {
                    NewSocialClient = sessionData.ClientData.SocialClient,
                    TechnicalData = sessionData.ClientData.TechnicalData
                };
                if (sessionData.ClientData.ClinicalPatient != null)
                {
                    result.AgeInMonths = sessionData.ClientData.ClinicalPatient.AgeInMonths;
                    result.Gender = sessionData.ClientData.ClinicalPatient.Gender;
                    result.Audiometry = sessionData.ClientData.ClinicalPatient.Audiometry;
                    result.FittingRationaleId = sessionData.ClientData.ClinicalPatient.FittingRationaleId;
                    result.RealEarData = sessionData.ClientData.ClinicalPatient.RealEarData;
                    result.Experience = sessionData.ClientData.ClinicalPatient.Experience;
                    // A session without a FittingControlState is stored with FittingMode.Default.
                    result.FittingMode = sessionData.FittingControlState?.FittingMode ?? FittingMode.Default;
                    result.LanguageCode = sessionData.ClientData.ClinicalPatient.LanguageCode;
                    result.LanguageCategory = sessionData.ClientData.ClinicalPatient.LanguageCategory;
                    result.ABRCorrections = sessionData.ClientData.ClinicalPatient.ABRCorrections;
                    // FittingSoftwareVersion belongs to the PersistentData base, and SetToSession
                    // hands it to Utils.UpdatePersistedFittingSoftwareVersion.
                    result.FittingSoftwareVersion = sessionData.FittingSoftwareVersion;
                    result.MeasuredAudiograms = sessionData.ClientData.ClinicalPatient.MeasuredAudiograms;
                    result.AutoFitPrintData = sessionData.ClientData.ClinicalPatient.AutoFitPrintData;
                    result.InSituAudiometry = sessionData.ClientData.ClinicalPatient.InSituAudiometry;
                    result.VerifitPrintData = sessionData.ClientData.ClinicalPatient.VerifitPrintData;
                    result.HasSSD = sessionData.ClientData.ClinicalPatient.HasSSD;
                    result.SpeechmappingPrintData = sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData;
                    result.IsBCAudiogramExcluded = sessionData.ClientData.ClinicalPatient.IsBCAudiogramExcluded;
                    result.AudibleContrastThreshold = sessionData.ClientData.ClinicalPatient.AudibleContrastThreshold;
                    result.SelectedPersonalizationMethod = sessionData.ClientData.ClinicalPatient.SelectedPersonalizationMethod;
                    result.ClientConsents = sessionData.ClientData.ClinicalPatient.ClientConsents;
                }
                return new PersistentData[]
				{
					result
				};
            }
            return null;
        }

        /// <summary>
        /// Ignores any data that is not a ClientProfile. It creates ClientData and
        /// FittingControlState when they are missing, but it assigns the ClinicalPatient members
        /// without a null check on ClinicalPatient. The print data is assigned first and then
        /// upgraded, so the upgrade changes the objects now held by the session.
        /// </summary>
        public void SetToSession(PersistentData data, BusinessLogic.SessionData sessionData)
        {
            var profile = data as ClientProfile;
            if (profile != null)
            {
                if (sessionData.ClientData == null)
                {
                    sessionData.ClientData = new ClientData();
                }
#pragma warning disable CS0618 // Supporting old file format.
                // Profiles written by Create carry NewSocialClient. When it is null, the value
                // from SocialClient is used instead.
                sessionData.ClientData.SocialClient = profile.NewSocialClient ?? profile.SocialClient;
#pragma warning restore CS0618 // Type or member is obsolete
                sessionData.ClientData.TechnicalData = profile.TechnicalData;
                sessionData.ClientData.ClinicalPatient.AgeInMonths = profile.AgeInMonths;
                sessionData.ClientData.ClinicalPatient.Gender = profile.Gender;
                sessionData.ClientData.ClinicalPatient.Audiometry = profile.Audiometry;
                sessionData.ClientData.ClinicalPatient.FittingRationaleId = profile.FittingRationaleId;
                sessionData.ClientData.ClinicalPatient.Experience = profile.Experience;
                sessionData.ClientData.ClinicalPatient.RealEarData = profile.RealEarData
                    ?? new Sideable<RealEarData>()
                    {
                        Left = new RealEarData() { DataOriginRECD = RealEarDataOrigin.ManufacturerDefaultValuesRecd, DataOriginREUG = RealEarDataOrigin.ManufacturerDefaultValuesRecd },
                        Right = new RealEarData() { DataOriginRECD = RealEarDataOrigin.ManufacturerDefaultValuesRecd, DataOriginREUG = RealEarDataOrigin.ManufacturerDefaultValuesRecd }
                    };
                sessionData.ClientData.ClinicalPatient.MeasuredAudiograms = profile.MeasuredAudiograms;
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData = profile.AutoFitPrintData;
                // Runs after the assignment so the upgrade applies to the exact objects the
                // session now refers to, and a null value is skipped inside the helper.
                UpgradeAutoFitPrintData(sessionData.ClientData.ClinicalPatient.AutoFitPrintData);
                sessionData.ClientData.ClinicalPatient.LanguageCode = profile.LanguageCode;
                sessionData.ClientData.ClinicalPatient.LanguageCategory = profile.LanguageCategory;
                sessionData.ClientData.ClinicalPatient.ABRCorrections = profile.ABRCorrections;
                sessionData.ClientData.ClinicalPatient.InSituAudiometry = profile.InSituAudiometry;
                sessionData.ClientData.ClinicalPatient.VerifitPrintData = profile.VerifitPrintData;
                sessionData.ClientData.ClinicalPatient.HasSSD = profile.HasSSD;
                sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData = profile.SpeechmappingPrintData;
                UpgradeSpeechmappingPrintData(sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData);
                sessionData.ClientData.ClinicalPatient.IsBCAudiogramExcluded = profile.IsBCAudiogramExcluded;
                sessionData.ClientData.ClinicalPatient.AudibleContrastThreshold = profile.AudibleContrastThreshold;
                sessionData.ClientData.ClinicalPatient.SelectedPersonalizationMethod = profile.SelectedPersonalizationMethod;
                sessionData.ClientData.ClinicalPatient.ClientConsents = profile.ClientConsents;

                // FittingMode has to be stored on a FittingControlState, so one is created first
                // when the session lacks it.
                if (sessionData.FittingControlState == null)
                {
                    sessionData.FittingControlState = new FittingControlState();
                }
                sessionData.FittingControlState.FittingMode = profile.FittingMode;

                // Passes on the software version recorded in the loaded item.
                Utils.UpdatePersistedFittingSoftwareVersion(sessionData, data.FittingSoftwareVersion);
            }
        }

        /// <summary>
        /// For each entry that AsEnumerable yields, upgrades the aided spectra and the SII
        /// measurements. Null data returns at once.
        /// </summary>
        private static void UpgradeSpeechmappingPrintData(Sideable<SpeechmappingPrintData> data)
        {
            if (data == null)
            {
                return;
            }
            foreach (var speechmappingPrintData in data.AsEnumerable())
            {
                UpgradeAutoFitSpectra(speechmappingPrintData.AidedMeasurements);
                UpgradeSiiMeasurements(speechmappingPrintData.SiiMeasurements);
            }
        }

        /// <summary>
        /// For each entry, upgrades five spectrum arrays: tube calibration, unaided, before
        /// adjustment, after adjustment and manual.
        /// </summary>
        private static void UpgradeAutoFitPrintData(Sideable<AutoFitPrintData> data)
        {
            if (data == null)
            {
                return;
            }
            foreach (var autoFitPrintData in data.AsEnumerable())
            {
                UpgradeAutoFitSpectra(autoFitPrintData.TubeCalibration);
                UpgradeAutoFitSpectra(autoFitPrintData.Unaided);
                UpgradeAutoFitSpectra(autoFitPrintData.BeforeAdjustment);
                UpgradeAutoFitSpectra(autoFitPrintData.AfterAdjustment);
                UpgradeAutoFitSpectra(autoFitPrintData.Manual);
            }
        }

        /// <summary>
        /// Only an InputLevelValue of 0 is replaced, with the value derived from the InputLevel
        /// enum. For example, InputLevel L65 with InputLevelValue 0 becomes 65, while a stored 70
        /// is left alone. Entries at LInputNoise stay 0, so they are re-checked on every load and
        /// are not changed.
        /// </summary>
        private static void UpgradeAutoFitSpectra(AutoFitSpectrum[] autoFitSpectra)
        {
            if (autoFitSpectra == null)
            {
                return;
            }
            foreach (var autoFitSpectrum in autoFitSpectra)
            {
#pragma warning disable CS0618 // Supporting old file format.
                if (autoFitSpectrum.Id.InputLevelValue == 0)
#pragma warning restore CS0618 // Type or member is obsolete
                {
#pragma warning disable CS0618 // Supporting old file format.
                    autoFitSpectrum.Id.InputLevelValue = GetDefaultInputLevelValue(autoFitSpectrum.Id.InputLevel);
#pragma warning restore CS0618 // Type or member is obsolete
                }
            }
        }

        /// <summary>
        /// Level is a string and must parse as an AutoFitInputLevel name or number. For example,
        /// Level "L80" with LevelValue 0 becomes 80. A string that does not parse leaves LevelValue
        /// at 0.
        /// </summary>
        private static void UpgradeSiiMeasurements(SiiMeasurement[] siiMeasurements)
        {
            if (siiMeasurements == null)
            {
                return;
            }
            foreach (var siiMeasurement in siiMeasurements)
            {
#pragma warning disable CS0618 // Supporting old file format.
                if ((siiMeasurement.LevelValue == 0) && (Enum.TryParse<AutoFitInputLevel>(siiMeasurement.Level, out AutoFitInputLevel autoFitInputLevel)))
#pragma warning restore CS0618 // Type or member is obsolete
                {
#pragma warning disable CS0618 // Supporting old file format.
                    siiMeasurement.LevelValue = GetDefaultInputLevelValue(autoFitInputLevel);
#pragma warning restore CS0618 // Type or member is obsolete
                }
            }
        }

        /// <summary>
        /// Returns the number in the member's name, so L50 gives 50 and L90 gives 90. LInputNoise
        /// and any other value give 0, which is the same value that marks an entry as not yet
        /// upgraded.
        /// </summary>
        private static int GetDefaultInputLevelValue(AutoFitInputLevel autoFitInputLevel)
        {
            switch (autoFitInputLevel)
            {
                case AutoFitInputLevel.LInputNoise: return 0;
                case AutoFitInputLevel.L50: return 50;
                case AutoFitInputLevel.L65: return 65;
                case AutoFitInputLevel.L80: return 80;
                case AutoFitInputLevel.L90: return 90;
                default: return 0;
            }
        }

        /// <summary>
        /// Rewrites a version-0 XML item in place. Under each child of RealEarData, it removes the
        /// first acoustic option whose AcousticType is SpeakerUnit. It then sets ClassVersion to
        /// 1.0, which HandleVersion accepts. XDocument.Parse throws on malformed XML, and if the
        /// document has no root, Data is left as it was.
        /// </summary>
        private static void UpgradeFormat(DataItem dataItem)
        {
            XDocument xmlDoc = XDocument.Parse(dataItem.Data);
            if (xmlDoc.Root != null)
            {
                var realEarDataDataSet = xmlDoc.Root.Element("RealEarData");
                if (realEarDataDataSet != null)
                {
                    foreach (var realEarData in realEarDataDataSet.Elements())
                    {
                        // FirstOrDefault means only one matching option is removed per real-ear
                        // entry, and a missing configuration or options element yields null, so
                        // that entry is skipped.
                        var acousticElement = realEarData.Element("RECDMeasurementAcousticsConfiguration")?.Element("AcousticOptions")
                            ?.Elements()
                            .FirstOrDefault(a => a.Element("AcousticType")?.Value == nameof(AcousticType.SpeakerUnit));
                        if (acousticElement == null)
                        {
                            continue;
                        }
                        acousticElement.Remove();
                    }
                }
                // Each version element is rewritten only if it exists, so a document without a
                // ClassVersion keeps its other changes.
                XElement xElement = xmlDoc.Root.Element("ClassVersion")?.Element("MajorVersion");
                if (xElement != null)
                {
                    xElement.Value = "1";
                }

                xElement = xmlDoc.Root.Element("ClassVersion")?.Element("MinorVersion");
                if (xElement != null)
                {
                    xElement.Value = "0";
                }

                // XDocument.ToString leaves out any XML declaration, so the stored text no longer
                // carries one.
                dataItem.Data = xmlDoc.ToString();
            }
        }

        /// <summary>
        /// Returns true only for a non-null ClientProfile item whose source major version is 0
        /// through 8. It returns false for other types, a null item, or any other version, and the
        /// minor version is not checked. Version 0 is still accepted when performUpgrade is false,
        /// but its XML is then left unchanged.
        /// </summary>
        public bool HandleVersion(DataItem dataItem, OfficePersister.XmlContentVersion versions, bool performUpgrade)
        {
            bool result = false;
            if ((dataItem != null) && (dataItem.DataType == DataItemType.ClientProfile))
            {
                switch (versions.XmlSrcMajorVersion)
                {
                    case 0:
                        if (performUpgrade)
                        {
                            UpgradeFormat(dataItem);
                        }
                        result = true;
                        break;
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                        result = true;
                        break;
                    default:
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Reports OK for any item, including null, without looking at its contents.
        /// </summary>
        public LoadResult Validate(DataItem dataItem)
        {
            return new LoadResult()
            {
                Result = ValidationResult.OK
            };
        }
    }
}
