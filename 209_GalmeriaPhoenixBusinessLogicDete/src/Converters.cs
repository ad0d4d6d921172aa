/*
 * Converts the instrument records that HAL reports on detection into the instrument objects that
 * business logic uses. For a complete instrument, the public converter passes the HIID-prefixed
 * detect entries to the HIPC model to get a branded detection result. When that result marks the
 * acoustics invalid, it resolves them in up to three stages and re-validates after each. It then
 * reads many keyed values into a PhoenixCompleteInstrument. Whether a maintenance app version key
 * is present selects the newer or older set of keys, and smart speaker data is added when the
 * variability model supports a module type. An unknown instrument or any exception on this path
 * yields null, while partial and FusionJump3 instruments are plain field copies. The class is
 * exported as a singleton and holds only read-only injected services, so calls share no mutable
 * state.
 */
using System;
using Galmeria.Phoenix;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using HalInstruments = Galmeria.Phoenix.HalDataTypes;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.Hiid;
using Galmeria.Phoenix.BusinessLogic.SelectionEngine;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine
{
    /// <summary>Converters is used to convert instrument structures received from HAL to instrument
    /// structures and collections (PhoenixCompleteInstrument) aimed to be used by business logic.</summary>
    [Export(typeof(IConverters), IsSingleton = true)]
    public partial class Converters : IConverters
    {
        /// <summary>
        /// Supplies the branded detection result, the acoustics validity checks, and the vents,
        /// acoustics and attachment methods that the resolution steps choose from.
        /// </summary>
        private readonly IQueryHipcModel queryHipcModel;
        /// <summary>
        /// Consulted only to decide whether the instrument configuration supports a smart speaker
        /// module type.
        /// </summary>
        private readonly IQueryVariabilityModel variabilityModel;
        /// <summary>
        /// Used only in the last acoustics resolution stage, which applies to HIID versions below
        /// 2.2.
        /// </summary>
        private readonly ISelectionEngine selectionEngine;
        private readonly IQueryFeatureTogglesConfiguration featureTogglesConfiguration;
        /// <summary>
        /// Receives suspicious-behaviour events both for caught conversion exceptions and for
        /// configurations that could not be mapped to HIPC.
        /// </summary>
        private readonly IApplicationUsageLogging applicationUsageLogging;
        /// <summary>
        /// May be null because the logger import is optional, so every use goes through a
        /// null-conditional call.
        /// </summary>
        private readonly ILogging logging;

        /// <summary>
        /// Every service is stored exactly as given; only the logger may be absent, in which case
        /// it stays null.
        /// </summary>
        [ImportingConstructor]
        public Converters(IQueryHipcModel queryHipcModel, IQueryVariabilityModel variabilityModel, ISelectionEngine selectionEngine,
            IQueryFeatureTogglesConfiguration featureTogglesConfiguration, IApplicationUsageLogging applicationUsageLogging,
            [Instance(IsOptional = true)] ILogging<Converters> logging = null)
        {
            this.queryHipcModel = queryHipcModel;
            this.variabilityModel = variabilityModel;
            this.selectionEngine = selectionEngine;
            this.featureTogglesConfiguration = featureTogglesConfiguration;
            this.applicationUsageLogging = applicationUsageLogging;
            this.logging = logging;
        }

        /// <summary>Converts an instrument from HAL structure to an instrument structure (PhoenixCompleteInstrument) to be used by business logic.</summary>
        public PhoenixCompleteInstrument ConvertToBusinessLogicRepresentationOfPhoenixInstrument(HalInstruments.DetectedInstrument instrumentFromHal)
        {
            // HIID parsing, acoustics resolution and instrument building all run inside this try,
            // so any failure becomes a null result rather than an exception for the caller.
            try
            {
                //Both correct and incorrect HIIDs are in DetectInstrument
                bool gotInstrument = TryGetInstrumentFromConfiguration(instrumentFromHal, out DetectionResult instrumentFromConfiguration);

                //When the instrument is unknown the HIIDs cannot be parsed
                //ie. we want to proceed anyway
                if (!gotInstrument)
                {
                    // An unknown instrument returns null with no logging or usage tracking, unlike
                    // the exception path below.
                    return null;
                }

                // This is read after TryGetInstrumentFromConfiguration has stored the resolved
                // acoustics back into DetectedConfiguration, so the HIPC configuration here
                // includes those changes.
                var hipcConfiguration = instrumentFromConfiguration.DetectedConfiguration.ToHipcConfiguration();

                //track configuration mapping fails
                if (hipcConfiguration == null)
                {
                    // The case is only reported; building continues with a null HIPC
                    // configuration, and the smart speaker check further on tests for null before
                    // using it.
                    LogMissingHipcConfigurationCase(instrumentFromHal);
                }

                var instrument = CreatePhoenixCompleteInstrument(instrumentFromHal, hipcConfiguration, instrumentFromConfiguration);

                return instrument;
            }
            catch (Exception ex) //log exception avoid blocking application start up
            {
                // Logs the inner exception, or the exception itself when the failure was not wrapped,
                // for example a missing key or bad cast while reading DetectInformation directly.
                logging?.Error("Ignore the HIs because the read data is in an incorrect format", ex.InnerException ?? ex);
                // The usage tracker receives the same unwrapped exception as the log, and the
                // method then returns null just as it does for an unknown instrument.
                applicationUsageLogging.TrackSuspiciousException(SuspiciousApplicationBehaviourCategory.HalReportedInvalidHiid, SuspiciousApplicationBehaviourUseCase.GetHiidData, ex.InnerException ?? ex);
                return null;
            }
        }

        /// <summary>
        /// Returns false when the HIPC model rejects the HIID data with an ArgumentException or
        /// returns no result; other exceptions propagate to the public converter's catch. On
        /// success, invalid acoustics are resolved in up to three stages, each followed by
        /// re-validation, before the resulting configuration replaces DetectedConfiguration.
        /// </summary>
        private bool TryGetInstrumentFromConfiguration(HalInstruments.DetectedInstrument instrumentFromHal, out DetectionResult instrumentFromConfiguration)
        {
            // Only entries whose keys start with HIID. are passed on, together with the version
            // HAL reported for the instrument.
            HiidData hiidData = GetHiidData(instrumentFromHal);

            var hiid = new HiidConfiguration()
            {
                HiidVersion = hiidData.Version,
                Properties = hiidData.Properties
            };

            try
            {
                // An ArgumentException from the model is treated the same as a null result, that
                // is, as an unknown instrument.
                instrumentFromConfiguration = queryHipcModel.CreateBrandedInstrumentFromHiidConfiguration(hiid);
            }
            catch (ArgumentException)
            {
                instrumentFromConfiguration = null;
            }

            if (instrumentFromConfiguration == null)
            {
                return false;
            }

            // The fitting application version is read before any resolution because its major part
            // gates the vent step; a value of another type makes the cast throw.
            var version = (Version)instrumentFromHal.DetectInformation["HIID.ApplicationStagingInfo.FittingApplicationVersion"];
            //if the parts in the config if not supported
            if (instrumentFromConfiguration.IsValidAcousticsConfiguration == false && instrumentFromConfiguration.DetectedConfiguration != null)
            {
                // All the resolution steps below act on this one HIPC configuration object, which
                // is converted back and stored at the end of the block.
                var hipcConfiguration = instrumentFromConfiguration.DetectedConfiguration.ToHipcConfiguration();
                // The vent step runs only when the fitting application's major version is below 4,
                // e.g. 3.9 qualifies and 4.0 does not.
                if (version.Major < 4)
                {
                    ResolveMissingVent(hipcConfiguration);
                    instrumentFromConfiguration.IsValidAcousticsConfiguration = queryHipcModel.IsAcousticsConfigurationValidForInstrument(instrumentFromConfiguration.DetectedConfiguration);
                }

                //then resolve to take should be ok similar to what we do in acousticsViewModel
                if (instrumentFromConfiguration.IsValidAcousticsConfiguration == false)
                {
                    // This runs whenever acoustics are still invalid, whether or not the vent step
                    // ran. It fills unset earpiece, hook, tubing, vent and attachment method
                    // values where the model leaves exactly one choice.
                    ResolveMissingAcousticalProperties(hipcConfiguration);
                    instrumentFromConfiguration.IsValidAcousticsConfiguration = queryHipcModel.IsAcousticsConfigurationValidForInstrument(hipcConfiguration.ToHearingDeviceConfiguration());
                }

                // if we still don't have a valid acousticscondifuration and it is less than HiidSpecVersion 2.2 from FW to known if the product model version
                //it might have customer acoustic settings properties. We need to bypass SelectionEngine validation
                if (instrumentFromConfiguration.IsValidAcousticsConfiguration == false && hiid.HiidVersion < new System.Version(2, 2))
                {
                    // Last stage, only for HIID versions below 2.2, e.g. 2.1 qualifies and 2.2
                    // does not; validity is then re-checked on the result.
                    selectionEngine.ResolveIncorrectlyMergedAcoustics(hipcConfiguration);
                    instrumentFromConfiguration.IsValidAcousticsConfiguration = queryHipcModel.IsAcousticsConfigurationValidForInstrument(hipcConfiguration.ToHearingDeviceConfiguration());
                }

                // The configuration is written back even when acoustics remain invalid, so the
                // caller's later conversion sees every change that was applied.
                instrumentFromConfiguration.DetectedConfiguration = hipcConfiguration.ToHearingDeviceConfiguration();
            }
            // True means the instrument is known, not that its acoustics are valid;
            // IsValidAcousticsConfiguration carries that separately.
            return true;
        }

        /// <summary>
        /// Builds up to three diagnostic lines for usage tracking, or a single explanatory line
        /// when there is no instrument or no detect data.
        /// </summary>
        private void LogMissingHipcConfigurationCase(HalInstruments.DetectedInstrument instrumentFromHal)
        {
            string[] hiids;
            if (instrumentFromHal == null)
            {
                // With no instrument at all, the detect data cannot be consulted, so a fixed
                // message replaces the key list.
                hiids = new[] { "Could not retrieve any HIID: instrumentFromHal was null." };
            }
            else if (instrumentFromHal.DetectInformation == null || instrumentFromHal.DetectInformation.Count == 0)
            {
                hiids = new[] { "Could not retrieve any HIID: DetectInformation was either null or does not contain any values." };
            }
            else
            {
                // The model, brand and release package version identify which product's
                // configuration failed to map.
                var importantHiids = new[]
                {
                "HIID.EIMProductModelKey.InternalInstrumentModel",
                "HIID.EIMProductModelKey.InternalInstrumentBrand",
                "HIID.PlatformVersionInfo.ReleasePackageVersion"
            };
                
                hiids = importantHiids
                    .Select(hiidKey =>
                    {
                        // A missing key leaves value null, which is printed literally, e.g.
                        // "HIID.EIMProductModelKey.InternalInstrumentBrand: null".
                        instrumentFromHal.DetectInformation.TryGetValue(hiidKey, out var value);
                        return $"{hiidKey}: {value ?? "null"}";
                    }).ToArray();
            }
            // Reported under the HipcConfigurationError use case, separate from the GetHiidData
            // use case that the exception path uses.
            applicationUsageLogging.TrackSuspiciousApplicationBehaviour(SuspiciousApplicationBehaviourCategory.HalReportedInvalidHiid, SuspiciousApplicationBehaviourUseCase.HipcConfigurationError, hiids);
        }

        /// <summary>
        /// Required values are read with the indexer and cast directly, so a missing or wrongly
        /// typed required value throws and the public converter returns null. Optional values go
        /// through TryGetValue or the lenient helpers, which fall back to defaults. The presence of
        /// the maintenance app version key selects the newer data set (battery, firmware upgrade,
        /// DemoFlex); otherwise gain reduction, companion serial and final image version are read.
        /// </summary>
        private PhoenixCompleteInstrument CreatePhoenixCompleteInstrument(HalInstruments.DetectedInstrument instrumentFromHal, HipcConfiguration hipcConfiguration,
            DetectionResult instrumentFromConfiguration)
        {
            // FittingId converts each int of the stored array to a byte, so values outside 0 to
            // 255 throw, and the Guid constructor needs exactly 16 of them. PinCode maps each
            // password character to its offset from '0', e.g. "4071" becomes 4, 0, 7, 1.
            // BrandedProductModelVersion keeps only the major part, e.g. version 3.2 gives 3.
            var instrument = new PhoenixCompleteInstrument
            {
                HipcConfiguration = hipcConfiguration,
                Chip = GetStringPropertyValue(hipcConfiguration, "HIPC.Chipset"),
                Port = instrumentFromHal.Port,
                FittingId =
                    new Guid(((int[]) instrumentFromHal.DetectInformation["HIID.ApplicationStagingInfo.FittingID"])
                        .Select(Convert.ToByte).ToArray()),
                FittingState = instrumentFromHal.DetectInformation["HIID.ProductionStagingInfo.FittingState"].ToString(),
                DynamicState = instrumentFromHal.DetectInformation["HIID.ApplicationStagingInfo.FittedHIState"].ToString(),
                Serial = instrumentFromHal.DetectInformation["HIID.SerialNumbers.serial_number"].ToString(),
                FittingSoftwareVersion =
                    (Version)instrumentFromHal.DetectInformation["HIID.ApplicationStagingInfo.FittingApplicationVersion"],
                SoftwareRevisionString =
                    instrumentFromHal.DetectInformation["HIID.Wireless.software_revision_string"].ToString(),
                PinCode =
                    instrumentFromHal.DetectInformation["HIID.ApplicationStagingInfo.FittingPassword"].ToString().Select(
                        ch => ch - '0')
                        .ToArray(),
                PinExpiryDate =
                    (DateTime)
                        instrumentFromHal.DetectInformation["HIID.ApplicationStagingInfo.FittingPasswordExpiryDate"],
                MinimumFittingSoftwareVersion =
                    (Version)
                        instrumentFromHal.DetectInformation["HIID.ApplicationStagingInfo.FittingApplicationMinimumVersion"],
                GapDeviceName =
                    GetGapDeviceName(instrumentFromHal.DetectInformation["HIID.Wireless.gap_device_name"].ToString()),
                FittedOnSide =
                    ToFittedOnSide(instrumentFromHal.DetectInformation["HIID.ApplicationStagingInfo.FittedSide"].ToString()),
                //CAUTIONNOTE: Audiology and JSON implementation specific due to requirement for version only at upload
                BrandedProductModelVersion =
                    int.Parse(((Version) instrumentFromHal.DetectInformation["HIID.EIMProductModelKey.BrandedProductModelVersion"]).Major.ToString()),
                BrandedStyleName = GetDetectionInformationFromSingleValueProperty<string>(instrumentFromHal, "HIID.Wireless.style_name_string"),

                //Some information not used by Ent can still be helpful for analytics. FW don't send style_id anymore so InternalInstrumentBrand will replace.
                InternalInstrumentBrand = GetInternalInstrumentBrand(instrumentFromHal),

                FirmwareUpgradeStatus = new FirmwareUpgradeStatus(),
                InstrumentSupportedByPlatformConfiguration = instrumentFromConfiguration.IsValidInstrumentConfiguration,
                BrandSupportedByPlatformConfiguration = instrumentFromConfiguration.IsKnownBrand,
                ProductModelSupportedByPlatformConfiguration = instrumentFromConfiguration.IsKnownInternalInstrumentModel,
                AcousticsSupportedByPlatformConfiguration = instrumentFromConfiguration.IsValidAcousticsConfiguration,
            };

            //// Some info is only available from FW Release 0.79 and above.
            if (instrumentFromHal.DetectInformation.ContainsKey("HIID.PlatformVersionInfo.MaintenanceAppVersion"))
            {
                //// Primary/Fitting and Maintenance firmware (KarnakData B1-B2)
                instrument.PrimaryAppFirmwareVersion =
                    (Version)instrumentFromHal.DetectInformation["HIID.PlatformVersionInfo.PrimaryAppVersion"];
                // Both version keys are read with the indexer, so PrimaryAppVersion must be
                // present whenever MaintenanceAppVersion is.
                instrument.MaintenanceAppFirmwareVersion =
                    (Version)instrumentFromHal.DetectInformation["HIID.PlatformVersionInfo.MaintenanceAppVersion"];
                instrument.SupportsWirelessUpgrade = true;

                // Battery level is read only for rechargeable configurations. The charging flag
                // also needs the AppState.IsDischarging key and is the negation of the discharging
                // value.
                if (instrument.HipcConfiguration.IsRechargeable())
                {
                    instrument.IsBatteryLevelSupportedDuringDetection = true;
                    instrument.BatteryLevel = BatteryStatusExtractorHelper.GetBatteryLevel(instrumentFromHal.DetectInformation);
                    if (instrumentFromHal.DetectInformation.ContainsKey("AppState.IsDischarging"))
                    {
                        instrument.IsBatteryChargingStateSupportedDuringDetection = true;
                        instrument.IsBatteryCharging = !BatteryStatusExtractorHelper.GetIsDischarging(instrumentFromHal.DetectInformation);
                    }
                }

                var detectInformation = instrumentFromHal.DetectInformation;
                // The status is always set on this path, while the token is fetched only when the
                // status shows an upgrade in progress.
                instrument.FirmwareUpgradeStatus = HiDfuUpdateStatusExtractorHelper.GetStatus(detectInformation);
                if (HiDfuUpdateStatusExtractorHelper.IsInstrumentInFirmwareUpdateProcess(instrument.FirmwareUpgradeStatus))
                {
                    instrument.FirmwareUpgradeToken = HiDfuUpdateStatusExtractorHelper.GetToken(detectInformation);
                }

                // DemoFlex requires the exact value Yes; any other value, or no key at all, leaves
                // the instrument marked as non-DemoFlex.
                if (instrumentFromHal.DetectInformation.TryGetValue("HIID.EIMProductModelKey.DemoFlex", out object value)
                    && value.ToString().Equals("Yes"))
                {
                    instrument.IsDemoFlexInstrument = true;
                    // Zero entries are dropped from the purchased model list, e.g. [12, 0, 0]
                    // becomes [12]. The value must be stored as uint[], or the cast throws.
                    instrument.DemoFlexPossibleInternalModels =
                        ((uint[])instrumentFromHal.DetectInformation["HIID.EIMPurchasedProductModelKey.PurchasedInternalInstrumentModel"])
                        .Where(x => x != 0)
                        .ToArray();

                    logging?.Debug(
                        $"#DEMOFLEX detected - serial /{instrument.Serial}/, supported PPs /{string.Join("|", instrument.DemoFlexPossibleInternalModels)}/");
                }

                // The counter is read whether or not the instrument is DemoFlex. A boxed uint
                // unboxes into the nullable counter, and without the key the counter is set to
                // null explicitly.
                if (instrumentFromHal.DetectInformation.TryGetValue("AppState.UsrCnt", out object value2))
                {
                    instrument.DemoFlexCounter = (uint?)value2;
                }
                else
                {
                    instrument.DemoFlexCounter = null;
                }
            }
            else
            {
                // Older-firmware path: these three keys are required only here, and each is read
                // with the indexer.
                instrument.GainReduction =
                    (int)instrumentFromHal.DetectInformation["HIID.EIMProductModelKey.GainReduction"];
                instrument.SerialCompanion =
                    instrumentFromHal.DetectInformation["HIID.SerialNumbers.companion_serial_number"].ToString();
                instrument.FinalImageVersion =
                    (Version)instrumentFromHal.DetectInformation["HIID.PlatformVersionInfo.FinalImageVersion"];
            }

            //SmartSpeaker handling
            if (instrument.HipcConfiguration != null &&
                variabilityModel.GetVariant(instrument.HipcConfiguration.ToHearingDeviceConfiguration(), "FVM.SupportedSsmType") !=
                "FVM.SupportedSsmType.None")
            {
                const string HiSsmStateKey = "SSM.SSM_State";
                var ssmState = GetDetectionInformationFromSingleValueProperty<string>(instrumentFromHal, HiSsmStateKey);
                // A module record is created only when the state key holds a string; a missing or
                // non-string state leaves SmartSpeakerModuleData unset.
                if (ssmState != null)
                {
                    SmartSpeakerState state = ToSmartSpeakerState(ssmState);
                    var smartSpeakerModuleData = new SmartSpeakerModuleData { State = state };
                    // Side, fitting level, wire length and serial are read only for a module that
                    // reports itself attached and working; for any other state the record keeps
                    // the mapped state and default details.
                    if (state.IsSmartSpeakerAttachedAndWorking())
                    {
                        const string SsmPhysicalSideKey = "SSM.SSM_Info.ESP";
                        // The side comes from the first string in the ESP array and must parse as
                        // a StrictSide member name.
                        string ssmSide = GetDetectionInformationValueFromArrayProperty<string>(instrumentFromHal, SsmPhysicalSideKey);
                        if (!Enum.TryParse(ssmSide, out StrictSide physicalSide))
                        {
                            // Should not happen
                            smartSpeakerModuleData.State = SmartSpeakerState.Faulty;
                            logging?.Error("Smart speaker side received {0} is invalid for {1}", ssmSide, instrument.Serial);
                        }
                        smartSpeakerModuleData.PhysicalSide = physicalSide;
                        const string SsmProDataFittingLevelKey = "SSM.SSM_Info.FLA";
                        smartSpeakerModuleData.FittingLevel =
                            GetDetectionInformationValueFromArrayProperty<string>(instrumentFromHal, SsmProDataFittingLevelKey);
                        const string SsmProDataWireLengthKey = "SSM.SSM_Info.WLE";
                        // A missing WLE value reads as 0 and maps to WireLength.None, while codes
                        // above 5 map to NotSupported.
                        smartSpeakerModuleData.WireLength = ToWireLength(GetDetectionInformationFromSingleValueProperty<uint>(instrumentFromHal, SsmProDataWireLengthKey));
                        const string SsmProDataSerialNumberKey = "SSM.SSM_Info.SNU";
                        smartSpeakerModuleData.SerialNumber =
                            GetDetectionInformationFromSingleValueProperty<string>(instrumentFromHal, SsmProDataSerialNumberKey);

                        // Determine detailed state
                        smartSpeakerModuleData.State = DetermineSmartSpeakerState(instrument, smartSpeakerModuleData);
                    }

                    // The record is stored whether or not the detailed fields were read, so
                    // missing or faulty modules are visible to consumers too.
                    instrument.SmartSpeakerModuleData = smartSpeakerModuleData;
                    logging?.Info(
                        "Smart speaker module for {0}: State={1}, PhysicalSide={2}, Fitting level={3}, WireLength={4}, S/N={5}",
                        instrument.Serial, smartSpeakerModuleData.State, smartSpeakerModuleData.PhysicalSide,
                        smartSpeakerModuleData.FittingLevel, smartSpeakerModuleData.WireLength, smartSpeakerModuleData.SerialNumber);
                }
            }

            return instrument;
        }

        /// <summary>
        /// Checks the module against the instrument. A fitting level mismatch and a speaker on the
        /// opposite side each give their own error, and both together give the combined error. For
        /// example, an instrument fitted on Left (1) with a Right module and matching levels gives
        /// SpeakerSideError.
        /// </summary>
        private SmartSpeakerState DetermineSmartSpeakerState(PhoenixCompleteInstrument instrument, SmartSpeakerModuleData smartSpeakerModuleData)
        {
            var isFittingLevelValid = true;
            var isPhysicalSideValid = true;

            // When the configuration has no fitting level, the level check is skipped and counts
            // as valid.
            var instrumentFittingLevel = instrument.HipcConfiguration.FittingLevelValue();

            // Check if the instrument gain equals the hi fitting level 
            if (instrumentFittingLevel != null && instrumentFittingLevel != smartSpeakerModuleData.FittingLevel)
            {
                isFittingLevelValid = false;
            }

            // Check if the side marker on the ssm is the opposite of the side of the instrument
            switch (instrument.FittedOnSide)
            {
                // Side codes follow ToFittedOnSide: 1 is Left and 2 is Right. Code 0 (None)
                // matches no case, so it never produces a side error.
                case 1:
                    if (smartSpeakerModuleData.PhysicalSide == StrictSide.Right)
                    {
                        isPhysicalSideValid = false;
                    }
                    break;
                case 2:
                    if (smartSpeakerModuleData.PhysicalSide == StrictSide.Left)
                    {
                        isPhysicalSideValid = false;
                    }
                    break;
            }

            // The combined case is tested first, because either single check returning early would
            // hide the other error.
            if (!isFittingLevelValid && !isPhysicalSideValid)
            {
                return SmartSpeakerState.FittingLevelAndSpeakerSideError;
            }

            if (!isFittingLevelValid)
            {
                return SmartSpeakerState.FittingLevelError;
            }

            if (!isPhysicalSideValid)
            {
                return SmartSpeakerState.SpeakerSideError;
            }

            return SmartSpeakerState.Ok;
        }

        /// <summary>
        /// Returns 0 when the brand key is missing or holds anything other than a uint.
        /// </summary>
        private static uint GetInternalInstrumentBrand(HalInstruments.DetectedInstrument instrumentFromHal)
        {
            instrumentFromHal.DetectInformation.TryGetValue("HIID.EIMProductModelKey.InternalInstrumentBrand", out var internalInstrumentBrand);
            return internalInstrumentBrand is uint instrumentBrand ? instrumentBrand : 0;
        }

        /// <summary>
        /// Mini's and mic-in-the-ear over old hipc configurations does not have the property Vent because mini tubes was not
        /// yet introduced. When merging bl enum is kept at 'HIPC.Vent.None' value which is wrong for instruments which
        /// have the property Vent available. This is fixed here - the solution is more general in that things needs to be
        /// robust so stability, if a property is not set the BL enums is to be set with something usefull.
        /// </summary>
        private void ResolveMissingVent(HipcConfiguration hipcConfiguration)
        {
            // A null configuration is left unchanged.
            if (hipcConfiguration == null)
            {
                return;
            }

            // A vent is filled in only when an earpiece is set and not None, and the vent itself
            // is empty or None.
            var earpiece = hipcConfiguration.Earpiece();
            if (!String.IsNullOrEmpty(earpiece) && earpiece != "HIPC.Earpiece.None")
            {
                var vent = hipcConfiguration.Vent();

                if (String.IsNullOrEmpty(vent) || vent == "HIPC.Vent.None")
                {
                    string[] availableVents = queryHipcModel.GetAvailableVents(hipcConfiguration.ToHearingDeviceConfiguration());
                    // Only an unambiguous choice is applied: a single available vent is set, while
                    // zero or several leave the configuration as it was.
                    if (availableVents.Length == 1)
                    {
                        hipcConfiguration.SetProperty(new StringProperty("HIPC.Vent", availableVents[0]));
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing without a fitting level. Unset properties are resolved in order: the
        /// earpiece first, because the hook, tubing and vent choices come from that earpiece's
        /// relation, and then the attachment method from the configuration-wide list. A value is
        /// picked only when exactly one option exists; otherwise the matching None value is used.
        /// </summary>
        public void ResolveMissingAcousticalProperties(HipcConfiguration hipcConfiguration)
        {
            // Preconditions
            if (hipcConfiguration.FittingLevel() == null)
            {
                return;
            }

            var hearingDeviceConfiguration = hipcConfiguration.ToHearingDeviceConfiguration();
            var acoustics = queryHipcModel.GetAvailableAcoustics(hearingDeviceConfiguration);
            var availableAttachmentMethods = queryHipcModel.GetAvailableAttachmentMethods(hearingDeviceConfiguration);
            var earpiece = hipcConfiguration.Earpiece();
            var hook = hipcConfiguration.Hook();
            var vent = hipcConfiguration.Vent();
            var tubing = hipcConfiguration.Tubing();
            var attachmentMethod = hipcConfiguration.AttachmentMethod();
            
            // Firstly compute the unresolved acoustic component relations
            // Earpiece
            EarpieceRelation earpieceRelation = null;
            if (earpiece != null)
            {
                // A set earpiece looks up its relation. When none matches, hook, tubing and vent
                // fall back to None, and SingleOrDefault throws if two relations carry the same
                // earpiece.
                earpieceRelation = acoustics.AvailableEarpieces.SingleOrDefault(p => p.Earpiece.Equals(earpiece));
            }
            else
            {
                // One available earpiece is adopted together with its relation; zero or several
                // leave the earpiece as None with no relation.
                if (acoustics.AvailableEarpieces.Length == 1)
                {
                    earpieceRelation = acoustics.AvailableEarpieces.Single();
                    earpiece = earpieceRelation.Earpiece;
                }
                else
                {
                    earpiece = "HIPC.Earpiece.None";
                }
            }

            // Hook
            if (hook == null)
            {
                hook = earpieceRelation != null && earpieceRelation.AvailableHooks.Length == 1 ?
                    earpieceRelation.AvailableHooks.Single() : "HIPC.Hook.None";
            }
            
            // Tubing
            if (tubing == null)
            {
                tubing = earpieceRelation != null && earpieceRelation.AvailableTubings.Length == 1 ?
                    earpieceRelation.AvailableTubings.Single() : "HIPC.Tubing.None";
            }

            // Vent
            if (vent == null)
            {
                vent = earpieceRelation != null && earpieceRelation.AvailableVents.Length == 1 ?
                    earpieceRelation.AvailableVents.Single() : "HIPC.Vent.None";
            }
            
            // Secondly fill in defaults if unresolved
            // AttachmentMethod
            if (attachmentMethod == null)
            {
                // The attachment method is chosen from the list for the whole configuration,
                // independently of the earpiece.
                attachmentMethod = availableAttachmentMethods.Length == 1 ?
                    availableAttachmentMethods.Single() : "HIPC.AttachmentMethod.None";
            }
            
            var acousticOptions = new[]
                                    {
                                        new AcousticOption { AcousticType = AcousticType.Earpiece, Value = earpiece },
                                        new AcousticOption { AcousticType = AcousticType.Hook, Value = hook },
                                        new AcousticOption { AcousticType = AcousticType.Tubing, Value = tubing },
                                        new AcousticOption { AcousticType = AcousticType.Vent, Value = vent },
                                        new AcousticOption { AcousticType = AcousticType.AttachmentMethod, Value = attachmentMethod }
                                    };

            // All five values are written together. Those that were already set are passed back
            // unchanged, so only the previously null ones differ after this call.
            hipcConfiguration.SetAcousticOptions(acousticOptions);
        }

        /// <summary>
        /// The HAL name passes through XML character filtering and is cut to at most 22 UTF-8
        /// bytes; null becomes an empty string, which Validate returns as it is.
        /// </summary>
        private static string GetGapDeviceName(string blGapDeviceName)
        {
            const int MaxGapDeviceNameLength = 22;

            return Validate(
                blGapDeviceName ?? string.Empty,
                MaxGapDeviceNameLength);
        }

        private static string Validate(string value, int maxBytes)
        {
            // An empty value or a non-positive limit skips both steps and is returned unchanged.
            if (maxBytes <= 0 || string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Invalid XML characters are removed before measuring, so dropped characters do not
            // count toward the byte limit.
            var contentWithValidXmlChars = RemoveInvalidXmlChars(value);

            return TruncateToMaxBytes(contentWithValidXmlChars, maxBytes);
        }

        /// <summary>
        /// Replaces characters in string which will be interpreted as invalid XML
        /// </summary>
        /// <param name="content">Raw string</param>
        /// <returns>The content without characters that are invalid in XML</returns>
        private static string RemoveInvalidXmlChars(string content)
        {
            // Null and empty input both return an empty string.
            if (String.IsNullOrEmpty(content))
            {
                return string.Empty;
            }

            try
            {
                //First try the verification as an optimization
                XmlConvert.VerifyXmlChars(content);
                // A fully valid string, the common case, is returned as the same instance without
                // building a new one.
                return content;
            }
            catch // The deliberately broad catch is used as there is no way to avoid the exeption thrown
            {
                // Fallback: keeps each UTF-16 char that XmlConvert.IsXmlChar accepts when tested
                // on its own.
                return new string(content.Where(c => XmlConvert.IsXmlChar(c)).ToArray());
            }
        }

        /// <summary>
        /// Grows a prefix one char at a time until its UTF-8 encoding would exceed maxBytes, then
        /// returns the last prefix that fitted. It starts at maxBytes / 4 chars, rounded down and
        /// capped at the string length, because that many UTF-16 chars never need more than
        /// maxBytes bytes.
        /// </summary>
        private static string TruncateToMaxBytes(string value, int maxBytes)
        {
            var resultBuilder = value;

            // Upper bound for the prefix length, which is the whole string.
            int invalideLastIndex = value.Length;
            // Example for maxBytes 22: a 30-char ASCII string starts at 5 chars (22 / 4 = 5.5,
            // floored), grows until 23 chars need 23 bytes, and keeps the 22-char prefix. A
            // 16-char string starts at 4 and ends with the whole string.
            var maxPossibleResultLength = Convert.ToInt16(Math.Floor(Math.Min((maxBytes / 4d), (value.Length / 4d))));
            do
            {
                var truncatedString = value.Substring(0, maxPossibleResultLength);

                // The limit is measured on the encoded bytes, so a multi-byte char such as an
                // accented letter counts as 2 bytes.
                bool isMaxByteSizeReached = Encoding.UTF8.GetBytes(truncatedString).Length > maxBytes;
                if (isMaxByteSizeReached)
                {
                    break;
                }

                maxPossibleResultLength++;
                // Always holds the longest prefix known to fit. It starts as the full value, but
                // the first pass replaces it, because the starting prefix always fits.
                resultBuilder = truncatedString;
            } while (maxPossibleResultLength <= invalideLastIndex);

            // A cut can fall between the two halves of a surrogate pair, leaving a lone surrogate
            // at the end, which the next step removes.
            return TruncateLastSingleSurrogateChar(resultBuilder);
        }

        /// <summary>
        /// If 2 continuous characters inside UTF8-encoded chars were split into half
        /// and encoded separately, remove the operands if they exist
        /// </summary>
        private static string TruncateLastSingleSurrogateChar(string value)
        {
            // Counts the run of surrogate chars at the end of the string. An odd run means the
            // last one has no partner and is dropped, while an even run is kept whole. For
            // example, "ab" followed by a complete pair ends in a run of 2 and is returned
            // unchanged, while "ab" followed by only a high surrogate loses that char.
            int indexOfLastChar = value.Length - 1;
            var lastChar = value[indexOfLastChar];
            if (!char.IsSurrogate(lastChar))
            {
                return value;
            }

            // Starts true for the last char and flips for each further surrogate before it, so
            // after the loop it is true exactly when the run length is odd.
            var isSingleOrEvenLengthOfCont = true;
            for (int i = indexOfLastChar - 1; i >= 0; i--)
            {
                var bChar = value[i];
                if (!char.IsSurrogate(bChar))
                {
                    break;
                }
                isSingleOrEvenLengthOfCont = !isSingleOrEvenLengthOfCont;
            }
            if (!isSingleOrEvenLengthOfCont)
            {
                return value;
            }

            return value.Remove(indexOfLastChar);
        }

        /// <summary>
        /// Maps the HIID side text to the numeric code stored in FittedOnSide and checked in
        /// DetermineSmartSpeakerState. Any other text throws, which makes the whole conversion
        /// return null.
        /// </summary>
        private static int ToFittedOnSide(string input)
        {
            switch (input)
            {
                case "None":
                    return 0;
                case "Left":
                    return 1;
                case "Right":
                    return 2;
                default:
                    throw new NotSupportedException("Unsupported side input detected - value: " + input);
            }
        }

        /// <summary>
        /// Maps the firmware's state strings onto SmartSpeakerState. Matching is exact and
        /// case-sensitive, and an unknown string is treated as Faulty.
        /// </summary>
        private static SmartSpeakerState ToSmartSpeakerState(string state)
        {
            switch (state)
            {
                case "OK":
                    return SmartSpeakerState.Ok;
                case "Missing":
                    return SmartSpeakerState.Missing;
                case "Faulty":
                    return SmartSpeakerState.Faulty;
                case "Incompatible":
                    return SmartSpeakerState.Incompatible;
                case "FLA_Error":
                    return SmartSpeakerState.FittingLevelError;
                case "ESP_Error":
                    return SmartSpeakerState.SpeakerSideError;
                case "ESP_FLA_Error":
                    return SmartSpeakerState.FittingLevelAndSpeakerSideError;
                default:
                    // Should not happen
                    return SmartSpeakerState.Faulty;
            }
        }

        /// <summary>
        /// Translates the wire length codes 0 to 5 into WireLength values; any other code gives
        /// NotSupported.
        /// </summary>
        private static WireLength ToWireLength(uint wireLength)
        {
            switch (wireLength)
            {
                case 0U:
                    return WireLength.None;
                case 1U:
                    return WireLength.Short;
                case 2U:
                    return WireLength.Medium;
                case 3U:
                    return WireLength.Long;
                case 4U:
                    return WireLength.CrossFit;
                case 5U:
                    return WireLength.Bolt;
            }

            return WireLength.NotSupported;
        }

        /// <summary>
        /// Returns the value when it already has type T, parses a string into T when T is an enum,
        /// and otherwise returns default(T), e.g. null for string and 0 for uint. Enum.Parse throws
        /// for a string that names no member.
        /// </summary>
        private T GetDetectionInformationFromSingleValueProperty<T>(HalInstruments.DetectedInstrument instrumentFromHal, string key)
        {
            if (instrumentFromHal.DetectInformation.TryGetValue(key, out object value))
            {
                if (value is T ret)
                {
                    return ret;
                }

                // support conversions from string to enum type
                if (value is string && typeof(T).IsEnum)
                {
                    return (T)Enum.Parse(typeof(T), (string)value);
                }
            }

            return default(T);
        }

        /// <summary>
        /// Returns the first element of type T in an object array value, skipping elements of other
        /// types. A string[] also passes the object[] test through array covariance, while
        /// value-type arrays such as uint[] do not and yield default(T), as do a missing key and a
        /// non-array value.
        /// </summary>
        private static T GetDetectionInformationValueFromArrayProperty<T>(HalInstruments.DetectedInstrument instrumentFromHal, string key)
        {
            if (instrumentFromHal.DetectInformation.TryGetValue(key, out object value))
            {
                // In this implementation we assume the property is always an one dimensional array and the first element has the correct value
                if (value is object[] values)
                {
                    foreach (var arrayValue in values)
                    {
                        if (arrayValue is T arrayValueOfType)
                        {
                            return arrayValueOfType;
                        }
                    }
                }
            }

            return default(T);
        }

        /// <summary>Converts an instrument from HAL structure to a partial representation to be used by business logic.</summary>
        public PhoenixIncompleteInstrument ConvertToBusinessLogicRepresentationOfPartialInstrument(HalInstruments.DetectedPartialInstrument instrumentBase)
        {
            // Only the port and update identifier are carried over; HAL's UpdateId becomes
            // UpgradeId.
            var instrument = new PhoenixIncompleteInstrument
            {
                Port = instrumentBase.Port,
                UpgradeId = instrumentBase.UpdateId,
            };

            return instrument;
        }

        /// <summary>Converter used by business logic to convert an legacy instrument (FusionJump3) structure from HAL to an legacy instrument structure (LegacyInstrument).</summary>
        public LegacyInstrument ConvertToBusinessLogicRepresentationOfFusionJump3Instrument(
            HalInstruments.DetectedFusionJump3Instrument instrumentBase)
        {
            // Copies each HAL field one to one, with no validation or conversion.
            var instrument = new LegacyInstrument
            {
                Port = instrumentBase.Port,
                CoreReference = instrumentBase.CoreReference,
                CoreRevision = instrumentBase.CoreRevision,
                CoreTarget = instrumentBase.CoreTarget,
                CoreVersion = instrumentBase.CoreVersion,
                Chip = instrumentBase.Chip,
                CountryOfManufacturing = instrumentBase.CountryOfManufacturing,
                FamilyIdB0 = instrumentBase.FamilyIdB0,
                FamilyIdB1 = instrumentBase.FamilyIdB1,
                ManufacturerId = instrumentBase.ManufacturerId,
                Options = instrumentBase.Options,
                Serial = instrumentBase.Serial,
                Side = instrumentBase.Side,
                StyleId = instrumentBase.StyleId,
                YearOfManufacturing = instrumentBase.YearOfManufacturing
            };

            return instrument;
        }

        private HiidData GetHiidData(HalInstruments.DetectedInstrument instrument)
        {
            var hiidKeys = instrument.DetectInformation.Where(kv => kv.Key.StartsWith("HIID.")).ToDictionary(k => k.Key, v => v.Value);

            // Version is the instrument version HAL reported, which
            // TryGetInstrumentFromConfiguration uses as the HIID version when deciding whether the
            // pre-2.2 stage runs.
            return new HiidData
            {
                Version = instrument.Version,
                Properties = hiidKeys
            };
        }
    }
}
