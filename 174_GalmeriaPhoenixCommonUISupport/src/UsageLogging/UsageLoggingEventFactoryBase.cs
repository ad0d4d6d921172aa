/*
 * Builds usage-logging event objects from the current fitting session, client, instrument and
 * preference state, for a caller to publish. Most public Create methods stamp the event with the
 * current fitting session id and wrap their arguments. CreateSessionEndedEvent instead gathers a
 * full snapshot: overall client data, audiograms, trimmers, the program configuration, and
 * per-side instrument and program settings. Derived classes supply the trimmer paths to read, the
 * ignored preferences and the per-program trimmer lookups. Every dependency except the audiogram
 * provider is held as a Lazy and resolved only when a method first reads its Value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
// using Galmeria.Phoenix.CommonUI.Support.DetectConnect; (no part holds this namespace)
using Galmeria.Phoenix.CommonUI.Support.Fitting.UsageLogging.Events;
using Galmeria.Phoenix.CommonUI.Support.Fitting;
// using Galmeria.Phoenix.CommonUI.Support.TransferSettings.Providers; (no part holds this namespace)
using Galmeria.Phoenix.CommonUI.Support.TransferSettings.UsageLogging;
using Galmeria.Phoenix.CommonUI.Support.UsageLogging.Events;
using Galmeria.Phoenix.UsageLogging;
using DeviceType = Galmeria.Phoenix.BusinessLogic.DetectConnectManager.DeviceType;
using ReprescribeSettingsSelectedOption = Galmeria.Phoenix.CommonUI.Support.UsageLogging.Events.ReprescribeSettingsSelectedOption;
using SessionEvents = Galmeria.Phoenix.CommonUI.Support.UsageLogging.Events;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsManager;
// using Galmeria.Phoenix.CommonUI.Support.AudiologicalCareType; (no part holds this namespace)
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
// using Galmeria.Phoenix.CommonUI.Support.UsageLogging.ToneAbortedLogger; (no part holds this namespace)
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
// using Galmeria.Phoenix.Config.Contracts.Instrument; (no part holds this namespace)
using Galmeria.Phoenix.CommonUI.Support.UsageLogging;
using AudiogramSet = Galmeria.Phoenix.CommonUI.Support.AudiogramSupport.AudiogramSet;
using PreferenceChangedEvent = Galmeria.Phoenix.CommonUI.Preferences.PreferenceChangedEvent;
using DetectionCompletedEvent = Galmeria.Phoenix.UsageLogging.DetectionCompletedEvent;
using SmartSpeakerModuleChangedEvent = Galmeria.Phoenix.UsageLogging.SmartSpeakerModuleChangedEvent;
using OfficeErrorRetrySuccessfulEvent = Galmeria.Phoenix.UsageLogging.OfficeErrorRetrySuccessfulEvent;
using OfficeErrorOccuredEvent = Galmeria.Phoenix.UsageLogging.OfficeErrorOccuredEvent;
using BcInclusionChangedEvent = Galmeria.Phoenix.CommonUI.Support.UsageLogging.Events.BcInclusionChangedEvent;

namespace Galmeria.Phoenix.CommonUI.Support.UsageLogging
{
    /// <summary>
    /// Base implementation for usage logging event factory.
    /// </summary>
    public abstract class UsageLoggingEventFactoryBase : ILoggable
    {
        /// <summary>
        /// Cap applied in CreatePrograms before shadow programs are filtered out, so fewer than
        /// four programs can be logged when a shadow program is among the first four.
        /// </summary>
        private const int MaximumNumberOfPrograms = 4;

        /// <summary>
        /// The Lazy dependencies are not touched by the constructor, so building the factory does
        /// not require these services to be available yet; each is resolved when a method first
        /// reads it.
        /// </summary>
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<IOfficeClientManager> officeClientManager;
        private readonly Lazy<IAcousticsManager> acousticsManager;
        private readonly Lazy<IClinicalDataManager> clinicalDataManager;
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<IConditionCatalog> conditionCatalog;
        private readonly Lazy<IPhoenixVersion> phoenixVersion;
        private readonly Lazy<IUiResourceManager> uiResourceManager;

        private readonly Lazy<IProgramInfoProvider> programInfoProvider;

        /// <summary>
        /// Each path is expanded through the trimmer manager's QueryTrimmerPaths for the current
        /// session, and the matches make up the only trimmers read at session end; a trimmer not
        /// covered here is treated as absent, so its logged value becomes false or null.
        /// </summary>
        protected abstract string[] TrimmerPaths { get; }
        /// <summary>
        /// Keyed by preference category: a category mapped to null suppresses every element in it,
        /// a category mapped to an array suppresses only the listed elements, and a category that
        /// is not a key is always logged by CreatePreferenceChangedEvent.
        /// </summary>
        protected abstract IDictionary<string, string[]> IgnoredPreferences { get; }

        /// <summary>
        /// Supplies the trimmer whose value, filtered through GetTrimmerValue, is logged as the
        /// program's directionality; returning null logs a null directionality.
        /// </summary>
        protected abstract Trimmer GetBeamFormerPatternTrimmer(
            IEnumerable<Trimmer> trimmers,
            ProgramSlot programSlot,
            StrictSide side);

        /// <summary>
        /// Supplies the trimmer whose value, filtered through GetTrimmerValue, is logged as the
        /// program's open sound transition state.
        /// </summary>
        protected abstract Trimmer GetNRTransitionTrimmer(
            IEnumerable<Trimmer> trimmers,
            ProgramSlot programSlot,
            StrictSide side);

        /// <summary>
        /// Supplies the noise reduction flag logged for one program slot on one side at session
        /// end.
        /// </summary>
        protected abstract bool GetNoiseManagementValue(
            IEnumerable<Trimmer> trimmers,
            ProgramSlot programSlot,
            StrictSide side);

        /// <summary>
        /// Compared by Equals against the changed preference path; a match yields a
        /// GraphChangedEvent instead of the generic preference event, and it is checked before the
        /// input tone and locale cases.
        /// </summary>
        protected readonly PreferencePath graphTypePath = new()
        {
            Category = "Graph",
            Element = "GraphType"
        };

        /// <summary>
        /// A match yields a LanguageChangedEvent; it is checked after the graph and input tone
        /// cases.
        /// </summary>
        protected readonly PreferencePath localePreferencePath = new()
        {
            Category = "Shell",
            Element = "Locale"
        };

        /// <summary>
        /// Lets the derived class decide which preference paths count as an input tone change; it
        /// is tested after the graph path and before the locale path.
        /// </summary>
        protected abstract bool IsInputToneChanged(PreferencePath path);

        /// <summary>
        /// Held directly rather than lazily, unlike the other dependencies; it provides the session
        /// audiogram set that CreateSessionEndedEvent extends with in-situ points.
        /// </summary>
        private readonly AudiogramSupport.IAudiogramDataProvider audiogramDataProvider;

        private readonly Lazy<IFittingSupport> fittingSupport;
        /// <summary>
        /// Read only by CreateInitializedEvent to fill in the Office application fields.
        /// </summary>
        private Lazy<IOfficeSystemInformationExtractor> officeSystemInformationExtractor;

        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<ICommunicationDevicesProvider> communicationDevicesProvider;
        private readonly Lazy<ITelririaProgrammerManager> telririaProgrammerManager;
        private readonly Lazy<ITransferSettingsUsageLoggingInfoProvider> transferSettingsLoggingProvider;
        /// <summary>
        /// Exposes the transfer settings provider to derived classes; in this class it is used only
        /// for the conflict resolution availability event.
        /// </summary>
        protected Lazy<ITransferSettingsUsageLoggingInfoProvider> TransferSettingsLoggingProvider => transferSettingsLoggingProvider;

        /// <summary>
        /// Defaults to null when the caller omits the logging argument; nothing in this class reads
        /// it.
        /// </summary>
        public ILogging Logging { get; }

        /// <summary>
        /// Only stores the arguments; no dependency's Value is read here, so constructing the
        /// factory resolves nothing.
        /// </summary>
        protected UsageLoggingEventFactoryBase(
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IOfficeClientManager> officeClientManager,
            Lazy<IAcousticsManager> acousticsManager,
            Lazy<IClinicalDataManager> clinicalDataManager,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IProgramManager> programManager,
            Lazy<IConditionCatalog> conditionCatalog,
            Lazy<IPhoenixVersion> phoenixVersion,
            Lazy<IUiResourceManager> uiResourceManager,
            Lazy<ITransferSettingsUsageLoggingInfoProvider> transferSettingsLoggingProvider,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            AudiogramSupport.IAudiogramDataProvider audiogramDataProvider,
            Lazy<IProgramInfoProvider> programInfoProvider,
            Lazy<IOfficeSystemInformationExtractor> officeSystemInformationExtractor,
            Lazy<ICommunicationDevicesProvider> communicationDevicesProvider,
            Lazy<ITelririaProgrammerManager> telririaProgrammerManager,
            ILogging logging = null)
        {
            this.preferenceManager = preferenceManager;
            this.officeClientManager = officeClientManager;
            this.acousticsManager = acousticsManager;
            this.clinicalDataManager = clinicalDataManager;
            this.trimmerManager = trimmerManager;
            this.programManager = programManager;
            this.conditionCatalog = conditionCatalog;
            this.phoenixVersion = phoenixVersion;
            this.uiResourceManager = uiResourceManager;
            this.transferSettingsLoggingProvider = transferSettingsLoggingProvider;
            this.fittingSupport = fittingSupport;
            this.selectionSupport = selectionSupport;
            this.audiogramDataProvider = audiogramDataProvider;
            this.programInfoProvider = programInfoProvider;
            this.officeSystemInformationExtractor = officeSystemInformationExtractor;
            this.communicationDevicesProvider = communicationDevicesProvider;
            this.telririaProgrammerManager = telririaProgrammerManager;
            Logging = logging;
        }


        /// <summary>
        /// Substitutes "blank" when no fitting session id is set, so session-bound events can be
        /// created before a session exists; this also resolves the fitting support dependency on
        /// first use.
        /// </summary>
        protected string GetFittingSessionIdForEvent() => fittingSupport.Value.SessionId ?? "blank";

        /// <summary>
        /// Create the session started event.
        /// </summary>
        /// <param name="userId">The user ID.</param>
        /// <returns>The logging event.</returns>
        public UsageLoggingEventBase CreateSessionStartedEvent(Guid userId)
        {
            var eventArgs = new SessionStartedEvent(GetFittingSessionIdForEvent(), userId);

            return eventArgs;
        }

        /// <summary>
        /// Takes BLE pairing state per device type for the overall data and the sides currently
        /// connected for each side's connected flag; the result carries a null OverallData when no
        /// client is loaded.
        /// </summary>
        public UsageLoggingEventBase CreateSessionEndedEvent(
            IReadOnlyDictionary<DeviceType, ObservableSideable<bool>> bleConnectivityDevices,
            StrictSide[] connectedSides)
        {
            // A side with no selected instrument later yields null instrument settings for that
            // side.
            var instruments = selectionSupport.Value.Instruments;

            // Flattens the matches for every derived-class path into one array, which is then used
            // to read trimmer values once for both sides.
            var trimmerPaths = TrimmerPaths
                .SelectMany(q => trimmerManager.Value.QueryTrimmerPaths(fittingSupport.Value.SessionId, q)).ToArray();
            // Reads the client, the programming device and pairing flags; returns null when the
            // fitting has no client id.
            var overallData = CreateOverallData(bleConnectivityDevices);
            
            // The in-situ points below are added into this set, so the audiograms passed to
            // CreateInstrumentSettings include the InSitu type alongside the others.
            SideableAudiogramSet audiograms =
                audiogramDataProvider.GetSessionAudiogram();

            var inSituAudiogram = clinicalDataManager.Value.GetInSituAudiogram(fittingSupport.Value.SessionId);
            // With no in-situ audiogram, the set is used exactly as the provider returned it.
            if (inSituAudiogram != null)
            {
                // Copies every frequency and value of each side's in-situ spectrum into that
                // side's InSitu audiogram, one point at a time.
                foreach (var side in inSituAudiogram.StrictSides())
                {
                    var spectrum = inSituAudiogram.Value(side);
                    foreach (var freq in spectrum.Frequencies)
                    {
                        audiograms.Audiograms[side][AudiogramType.InSitu].AddPoint(freq,
                            spectrum.GetValue(freq));
                    }
                }
            }

            // Values for both sides come from this single read, so both sides reflect the same
            // moment.
            var trimmers = trimmerManager.Value.GetTrimmers(fittingSupport.Value.SessionId, trimmerPaths);

            // Either side of the configuration may be null, which CreatePrograms turns into an
            // empty program list.
            var config = programManager.Value.GetCurrentConfiguration(fittingSupport.Value.SessionId);

            // Both sides are built from the same inputs; only the side argument selects which
            // instrument, trimmers and audiograms apply.
            SessionEvents.InstrumentSettings leftInstrumentSettings =
                CreateInstrumentSettings(StrictSide.Left, instruments, trimmers, audiograms.Audiograms, connectedSides);
            SessionEvents.InstrumentSettings rightInstrumentSettings =
                CreateInstrumentSettings(StrictSide.Right, instruments, trimmers, audiograms.Audiograms, connectedSides);
            List<SessionEvents.Program> leftProgramSettings =
                CreatePrograms(StrictSide.Left, config.Left, trimmers);
            List<SessionEvents.Program> rightProgramSettings =
                CreatePrograms(StrictSide.Right, config.Right, trimmers);


            // Combines overall data, per-side instrument settings and per-side program lists under
            // the current session id.
            var eventArgs = new SessionEndedEvent(
                GetFittingSessionIdForEvent(),
                overallData,
                new Sideable<SessionEvents.InstrumentSettings>
                {
                    Left = leftInstrumentSettings,
                    Right = rightInstrumentSettings
                },
                new Sideable<List<SessionEvents.Program>>
                {
                    Left = leftProgramSettings,
                    Right = rightProgramSettings
                });

            return eventArgs;
        }



        /// <summary>
        /// Create the initialized event.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns>The logging event.</returns>
        public UsageLoggingEventBase CreateInitializedEvent(Guid userId)
        {
            // The machine identifier comes from MachineGuidProvider and is logged as its string
            // form.
            string loggingSystemIdHashed = MachineGuidProvider.Get().ToString();
            string loggingSystemInfo = Environment.OSVersion.ToString();
            string loggingSystemId = PhoenixStringExtension.GetString("String.UsageLogging.LoggingSystemId");
            string applicationId = PhoenixStringExtension.GetString("String.UsageLogging.ApplicationId");
            // If the IsStandalone condition is not in the catalog, the null-conditional call
            // yields null, the comparison with true fails, and the Office source string is logged.
            string sourceSystemFieldValue = conditionCatalog.Value.GetCondition("IsStandalone")?.Invoke(fittingSupport.Value.SessionId) == true
                ? PhoenixStringExtension.GetString("String.UsageLogging.SourceSystem.Standalone")
                : PhoenixStringExtension.GetString("String.UsageLogging.SourceSystem.Office");
            // The localized format string receives the market version as its single argument.
            string applicationName = string.Format(PhoenixStringExtension.GetString("String.UsageLogging.ApplicationName.Format(MarketVersion)"), phoenixVersion.Value.MarketVersion);
            string applicationVersion = phoenixVersion.Value.Version;
            // Build number and application version both receive the same Version string.
            string buildNumber = phoenixVersion.Value.Version;
            string customer = PhoenixStringExtension.GetString("String.UsageLogging.Customer");
            string activeLocale = uiResourceManager.Value.CurrentLocale.Id;
            string market = uiResourceManager.Value.CurrentMarket.Id;
            string activeCustomer = uiResourceManager.Value.CurrentCustomer.Id;

            // Its four Office fields are passed as the final arguments of the event.
            var officeOfficeSystemInformation = officeSystemInformationExtractor.Value.GetOfficeSystemInformation();

            var eventArgs = new UsageLoggingInitializedEvent(
                loggingSystemIdHashed,
                loggingSystemInfo,
                loggingSystemId,
                applicationId,
                sourceSystemFieldValue,
                applicationName,
                applicationVersion,
                buildNumber,
                customer,
                activeLocale,
                market,
                activeCustomer,
                userId.ToString(),
                officeOfficeSystemInformation.OfficeApplicationName,
                officeOfficeSystemInformation.OfficeLauncher,
                officeOfficeSystemInformation.OfficeProductVersion,
                officeOfficeSystemInformation.OfficeFileVersion);

            return eventArgs;
        }

        public UsageLoggingEventBase CreateSessionInvalidEvent()
        {
            var eventArgs = new SessionInvalidEvent(GetFittingSessionIdForEvent());
            return eventArgs;
        }

        public UsageLoggingEventBase CreateHelpDataShownEvent(string fileName, string section)
        {
            var eventArgs = new HelpDataShownEvent(GetFittingSessionIdForEvent(), fileName, section);
            return eventArgs;
        }

        public UsageLoggingEventBase CreateExternalToolLaunchedEvent(string toolName)
        {
            var eventArgs = new ExternalToolLaunchedEvent(GetFittingSessionIdForEvent(), toolName);
            return eventArgs;
        }

        public UsageLoggingEventBase CreateDetectionCompletedEvent(string currentTool)
        {
            var eventArgs = new DetectionCompletedEvent(GetFittingSessionIdForEvent(), currentTool);
            return eventArgs;
        }

        /// <summary>
        /// The HI parameters are looked up for the given source and target sessions, while the
        /// event itself is stamped with the current fitting session id.
        /// </summary>
        public UsageLoggingEventBase CreateTransferSettingsAvailabilityInConflictResolutionEvent(
            string sourceSessionId,
            string targetSessionId,
            TransferSettingsAvailabilityInConflictResolution state,
            string message)
        {
            var parameters = transferSettingsLoggingProvider.Value.GetHIParameters(sourceSessionId, targetSessionId);

            var eventArgs = new TransferSettingsAvailabilityInConflictResolutionEvent(
                GetFittingSessionIdForEvent(),
                parameters,
                state,
                message);

            return eventArgs;
        }

        public UsageLoggingEventBase CreatePreconditionValidationFailedEvent(TransferSettingsValidationStatus validationStatus)
        {
            var eventArgs = new PreconditionValidationFailedEvent(GetFittingSessionIdForEvent(), validationStatus);
            return eventArgs;
        }

        public UsageLoggingEventBase CreateStepChangedEvent(string stepName)
        {
            var eventArgs = new StepChangedEvent(GetFittingSessionIdForEvent(), stepName);
            return eventArgs;
        }

        public UsageLoggingEventBase CreateToolChangedEvent(string toolName)
        {
            var eventArgs = new ToolChangedEvent(GetFittingSessionIdForEvent(), toolName);
            return eventArgs;
        }

        /// <summary>
        /// Logs the trimmer's value as the sound and only the category part of its path, not the
        /// full path.
        /// </summary>
        public UsageLoggingEventBase CreateTinnitusSoundPlayedEvent(Trimmer trimmer)
        {
            string sound = trimmer.Value;
            string path = TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Category);

            var eventArgs = new TinnitusSoundPlayedEvent(GetFittingSessionIdForEvent(), sound, path);
            return eventArgs;
        }

        public UsageLoggingEventBase CreateTinnitusMuteEvent(bool tinnitusMute)
        {
            var eventArgs = new TinnitusMute(GetFittingSessionIdForEvent(), tinnitusMute);
            return eventArgs;
        }
        public UsageLoggingEventBase CreateTransferSettingsBecameAvailableEvent(
            Sideable<InstrumentKey> sourceInstrument,
            Sideable<InstrumentKey> targetInstrument)
        {
            var eventArgs = new TransferSettingsBecameAvailableEvent(
                GetFittingSessionIdForEvent(),
                new SourceAndTargetInstrumentParameters(sourceInstrument, targetInstrument));

            return eventArgs;
        }

        public UsageLoggingEventBase CreatePrintDialogNewTitlePageTemplateAddedEvent()
        {
            var eventArgs = new PrintDialogNewTitlePageTemplateAddedEvent(GetFittingSessionIdForEvent());

            return eventArgs;
        }

        /// <summary>
        /// The lifespans are materialized into an array here, so a lazy sequence is enumerated
        /// once, at creation time.
        /// </summary>
        public UsageLoggingEventBase CreateActivateBatteryCommandInvokedEvent(IEnumerable<int> lifespans)
        {
            var eventArgs = new ActivateBatteryCommandInvokedEvent(GetFittingSessionIdForEvent(), lifespans.ToArray());
            return eventArgs;
        }

        /// <summary>
        /// The four feedback events share FeedbackLimitEvent and differ only in their event name
        /// and scope; this one has a fixed scope text instead of a caller-supplied one.
        /// </summary>
        public UsageLoggingEventBase CreateLeaveFeedbackManagerToolEvent(StrictSide[] sides, StrictSide[] connectedSides)
        {
            var eventArgs = new FeedbackLimitEvent(GetFittingSessionIdForEvent(), sides, "LeaveFeedbackManagerTool", "Has Measured Feedback for sides when leaving Feedback Manager Tool", connectedSides);
            return eventArgs;
        }

        /// <summary>
        /// Logged under the name FeedbackLimitRemoved with the sides the measurement was cleared
        /// from.
        /// </summary>
        public UsageLoggingEventBase CreateFeedbackManagerMeasurementClearedEvent(StrictSide[] removedFromSides, string eventScope, StrictSide[] connectedSides)
        {
            var eventArgs = new FeedbackLimitEvent(GetFittingSessionIdForEvent(), removedFromSides, "FeedbackLimitRemoved", eventScope, connectedSides);
            return eventArgs;
        }

        public UsageLoggingEventBase CreateFeedbackMeasurementLimitAcceptedEvent(StrictSide[] sides, string eventScope, StrictSide[] connectedSides)
        {
            var eventArgs = new FeedbackLimitEvent(GetFittingSessionIdForEvent(), sides, "FeedbackLimitAccepted", eventScope, connectedSides);
            return eventArgs;
        }

        public UsageLoggingEventBase CreateFeedbackMeasurementStartedEvent(StrictSide[] sides, string eventScope, StrictSide[] connectedSides)
        {
            var eventArgs = new FeedbackLimitEvent(GetFittingSessionIdForEvent(), sides, "FeedbackMeasurementStarted", eventScope, connectedSides);
            return eventArgs;
        }

        public UsageLoggingEventBase CreateRealEarDataChangedEvent(
            string leftInput,
            string rightInput,
            string source)
        {
            var eventArgs = new RealEarDataChangedEvent(
                GetFittingSessionIdForEvent(),
                leftInput,
                rightInput,
                source);

            return eventArgs;
        }

        public UsageLoggingEventBase CreateBcInclusionChangedEvent(bool bcInclusionValue, string source)
        {
            var eventArgs = new BcInclusionChangedEvent(
                GetFittingSessionIdForEvent(),
                bcInclusionValue,
                source);

            return eventArgs;
        }

        public UsageLoggingEventBase CreateSmartSpeakerModuleChangedEvent(StrictSide side)
        {
            var eventArgs = new SmartSpeakerModuleChangedEvent(GetFittingSessionIdForEvent(), side);
            return eventArgs;
        }

        public UsageLoggingEventBase CreateHiDisconnectedEvent(StrictSide[] sides, DisconnectionReason reason)
        {
            var eventArgs = new HiDisconnectedEvent(GetFittingSessionIdForEvent(), sides, reason);
            return eventArgs;
        }

        public UsageLoggingEventBase CreateHiConnectedSidesChangedEvent(Galmeria.Phoenix.UsageLogging.InstrumentStatus leftInstrumentStatus, Galmeria.Phoenix.UsageLogging.InstrumentStatus rightInstrumentStatus)
        {
            return new HiConnectedSidesChangedEvent(GetFittingSessionIdForEvent(), leftInstrumentStatus, rightInstrumentStatus);
        }

        /// <summary>
        /// Both instrument keys are dereferenced for their ids and DemoFlex flags, so neither may
        /// be null; the product model for each side is derived from its instrument id.
        /// </summary>
        public UsageLoggingEventBase CreateDemoFlexPricePointMismatchDetectedEvent(InstrumentKey leftSelectInstrument, InstrumentKey rightSelectInstrument)
        {
            var productModels = new Sideable<string>
            {
                Left = Galmeria.Phoenix.BusinessLogic.HipcConfigurationExtensions.ProductModel(leftSelectInstrument.InstrumentId),
                Right = Galmeria.Phoenix.BusinessLogic.HipcConfigurationExtensions.ProductModel(rightSelectInstrument.InstrumentId)
            };

            var isDemoFlexes = new Sideable<bool>
            {
                Left = leftSelectInstrument.IsDemoFlexInstrument,
                Right = rightSelectInstrument.IsDemoFlexInstrument
            };

            return new DemoFlexPricePointMismatchDetectedEvent(GetFittingSessionIdForEvent(), productModels, isDemoFlexes);
        }

        public UsageLoggingEventBase CreateDemoFlexIsInstrumentInFirmwareUpdateProcessDetectedEvent()
        {
            return new DemoFlexIsInstrumentInFirmwareUpdateProcessDetectedEvent(GetFittingSessionIdForEvent());
        }

        public UsageLoggingEventBase CreateDemoFlexFirmwarePackageProgrammingFailedEvent(UpgradeError upgradeError)
        {
            return new DemoFlexFirmwarePackageProgrammingFailedEvent(GetFittingSessionIdForEvent(), upgradeError);
        }

        public UsageLoggingEventBase CreateSelectFamilyCommandInvokedEvent(
            string family,
            string previousFamily,
            Galmeria.Phoenix.UsageLogging.HearingInstrumentStatus leftInstrumentStatus,
            Galmeria.Phoenix.UsageLogging.HearingInstrumentStatus rightInstrumentStatus)
        {
            return new SelectFamilyCommandInvokedEvent(GetFittingSessionIdForEvent(), family, previousFamily, leftInstrumentStatus, rightInstrumentStatus);
        }
        
        /// <summary>
        /// Returns null when no client id is set, before any client is loaded. A birth date equal
        /// to DateConstants.Unspecified is logged as null, an undefined gender is logged as null,
        /// and each pairing flag is true when any side of that device type reports true.
        /// </summary>
        private OverallData CreateOverallData(IReadOnlyDictionary<DeviceType, ObservableSideable<bool>> bleConnectivityDevices)
        {
            if (fittingSupport.Value.ClientId == null)
            {
                return null;
            }

            var officeClient = officeClientManager.Value.LoadClient(fittingSupport.Value.ClientId);
            string programmingDevice = GetProgrammingDeviceName();
            string clientNumber = officeClient.Summary.ClientNumber;
            DateTime? birthDate = null;
            if (!officeClient.Summary.BirthDate.Equals(DateConstants.Unspecified))
            {
                birthDate = officeClient.Summary.BirthDate;
            }

            string gender = GetGenderString(officeClient);
            var bleHearingActuatorsPaired = IsDevicePaired(DeviceType.Hatch, bleConnectivityDevices);
            var bleHIMateCourierPaired = IsDevicePaired(DeviceType.HIMateCourier, bleConnectivityDevices);

            return new OverallData(programmingDevice, clientNumber, gender, birthDate, bleHearingActuatorsPaired, bleHIMateCourierPaired);
        }

        /// <summary>
        /// Names the selected programming device by its medium plus a qualifier, and returns an
        /// empty string when there is no selected device or it has no medium. For Anywhere, version
        /// "2" is used when the DLL version parses with major 2 or more, or the firmware version
        /// parses with major 3 or more; for example DLL "1.5" with firmware "3.0" gives
        /// "Anywhere-2", while DLL "1.5" with firmware "2.9" gives "Anywhere-1".
        /// </summary>
        private string GetProgrammingDeviceName()
        {
            var comDevice = communicationDevicesProvider.Value.SelectedCommunicationDevice;
            var selectedDevice = comDevice?.Medium;
            if (selectedDevice != null)
            {
                switch (selectedDevice)
                {
                    case CommunicationMedium.Anywhere:
                        // Empty or unparsable version strings leave this default of "1", because
                        // TryParse failing makes the corresponding check false.
                        string deviceVersion = "1";
                        var isDllSupported = !string.IsNullOrEmpty(comDevice.DllVersion)
                                && Version.TryParse(comDevice.DllVersion, out Version dllVersion)
                                && dllVersion.Major >= 2;
                        var isFwSupported = !string.IsNullOrEmpty(comDevice.FirmwareVersion)
                                         && Version.TryParse(comDevice.FirmwareVersion, out Version firmwareVersion)
                                         && firmwareVersion.Major >= 3;
                        if (isDllSupported || isFwSupported)
                        {
                            deviceVersion = "2";
                        }
                        return $"{selectedDevice}-{deviceVersion}";

                    case CommunicationMedium.Pod:
                        // A high-speed Pod is logged as "Pod-HighSpeed", otherwise "Pod-LowSpeed".
                        string speedMode = comDevice.IsHighSpeed ? "High" : "Low";
                        return $"{selectedDevice}-{speedMode}Speed";
                    case CommunicationMedium.TelririaProgrammer:
                        // The programmer manager decides between a remote ("OffSite") and a local
                        // ("OnSite") suffix.
                        string telririaModeType = telririaProgrammerManager.Value.IsRemote() ? "OffSite" : "OnSite";
                        return $"{selectedDevice}-{telririaModeType}";
                    default:
                        // Any other medium is logged by its enum name alone, with no qualifier.
                        return selectedDevice.ToString();
                }
            }
            return string.Empty;
        }
        public UsageLoggingEventBase CreateFittingBandsSelectionToolEvent(bool entered, int bands)
        {
            return new FittingBandsSelectionToolEvent(GetFittingSessionIdForEvent(), entered, bands);
        }

        public UsageLoggingEventBase CreateFittingBandsSelectionEvent(int bands)
        {
            return new FittingBandsSelectionEvent(GetFittingSessionIdForEvent(), bands);
        }

        /// <summary>
        /// True only when the device type is a key and at least one of its sideable values is true;
        /// the dictionary itself must not be null.
        /// </summary>
        private bool IsDevicePaired(DeviceType deviceType, IReadOnlyDictionary<DeviceType, ObservableSideable<bool>> bleConnectivityDevices)
        {
            var connectivityDevices = bleConnectivityDevices;
            return connectivityDevices.ContainsKey(deviceType) && connectivityDevices[deviceType].Any(s => s);
        }

        /// <summary>
        /// Returns null for a side with no selected instrument; otherwise collects family, style,
        /// acoustics, audiograms and several feature flags from the session trimmers.
        /// </summary>
        private SessionEvents.InstrumentSettings CreateInstrumentSettings(
            StrictSide side,
            ObservableSideable<InstrumentKey> instruments,
            Trimmer[] trimmers,
            ObservableSideable<AudiogramSet> audiogramsSet,
            StrictSide[] connectedSides)
        {
            var instrumentKey = instruments[side];
            if (instrumentKey == null)
            {
                return null;
            }

            // Marks the side as connected only if the caller listed it among the connected sides.
            bool isConnectedSide = connectedSides.Contains(side);
            var instrumentFamily = instrumentKey.Family.Name;
            var instrumentStyle = Galmeria.Phoenix.BusinessLogic.HipcConfigurationExtensions.Style(instrumentKey.InstrumentId);
            // A missing trimmer or a null value leaves autophone disabled; any value other than
            // "Off" counts as enabled.
            var autophoneSettingTrimmer =
                AuxDetectionTrimmerHelper.TryGetSideTrimmer(trimmers, side, "AutoPhoneProgram");
            var autophoneEnabled = false;
            string autophoneAssigned = null;
            if (autophoneSettingTrimmer?.Value != null)
            {
                autophoneEnabled = autophoneSettingTrimmer.Value != "Off";
                if (autophoneEnabled)
                {
                    // Only looked up when autophone is enabled; its value is appended to a
                    // resource key, so a value X resolves the localized string
                    // "String.UsageLogging.AssignAutoPhoneProgram.X".
                    var autophoneTrimmer =
                        AuxDetectionTrimmerHelper.TryGetSideTrimmer(trimmers, side,
                            "AssignAutoPhoneProgram");
                    if (autophoneTrimmer?.Value != null)
                    {
                        autophoneAssigned = PhoenixStringExtension.GetString("String.UsageLogging.AssignAutoPhoneProgram." + autophoneTrimmer.Value);
                    }
                }
            }

            bool volumeControl = false;
            // Instruments without the volume control feature always log false, and so do those
            // whose VolumeControlOnOff trimmer is missing.
            if (InstrumentFeatures.HasVolumeControl(instrumentKey))
            {
                Trimmer trimmer = PushButtonTrimmerHelper.TryGetSideTrimmer(trimmers, side, "VolumeControlOnOff", null);
                volumeControl = trimmer != null &&
                                PushButtonTrimmerHelper.ExtractTrimmerValue(trimmer);
            }
            // Only the exact value "Enable" counts as a startup beep; a missing trimmer, a null
            // value or any other value logs false.
            var toneStartup = trimmers.FirstOrDefault(trimmer => TrimmerPath.IsMatchingTrimmerPath(trimmer.Path, side, "IndicatorGeneral", "StartupBeepOnOff"));
            bool tonesStartup = false;
            if (toneStartup?.Value != null)
            {
                tonesStartup = toneStartup.Value == "Enable";
            }
            // This setting is read per session, so both sides log the same value.
            var useInsituAudiogramSetting = clinicalDataManager.Value.GetUseInSituAudiogramSetting(fittingSupport.Value.SessionId);
            SessionEvents.Audiograms audiograms = CreateAudiograms(side, audiogramsSet);

            return new SessionEvents.InstrumentSettings(
                acoustics: CreateAcoustics(side),
                audiograms: audiograms,
                connected: isConnectedSide,
                family: instrumentFamily,
                style: instrumentStyle,
                autoPhone: autophoneEnabled,
                autophoneBaseProgram: autophoneAssigned,
                volumeControl: volumeControl,
                jingle: tonesStartup,
                usingInSituAudiogram: useInsituAudiogramSetting,
                isDemoFlex: instrumentKey.IsDemoFlexInstrument
            );
        }

        /// <summary>
        /// Each audiogram type is converted only when it has at least one point; a null set, a
        /// missing side or type, or an empty audiogram leaves that field null.
        /// </summary>
        private SessionEvents.Audiograms CreateAudiograms(StrictSide side, ObservableSideable<AudiogramSet> audiograms)
        {
            string ac = null;
            if (audiograms?[side]?[AudiogramType.Ac]?.Count > 0)
            {
                var acAudiogram = audiograms[side][AudiogramType.Ac];
                ac = ToLoggerString(acAudiogram);
            }

            string bc = null;
            if (audiograms?[side]?[AudiogramType.Bc]?.Count > 0)
            {
                bc = ToLoggerString(audiograms[side]?[AudiogramType.Bc]);
            }

            string ul = null;
            if (audiograms?[side]?[AudiogramType.Ucl]?.Count > 0)
            {
                ul = ToLoggerString(audiograms[side]?[AudiogramType.Ucl]);
            }

            string inSituAudiogram = null;
            if (audiograms?[side]?[AudiogramType.InSitu]?.Count > 0)
            {
                inSituAudiogram = ToLoggerString(audiograms[side]?[AudiogramType.InSitu]);
            }

            // Severity and shape come from the clinical data manager per side, independently of
            // whether any audiogram strings were produced.
            var clinicalSeverity = clinicalDataManager.Value.GetMonauralSeverity(fittingSupport.Value.SessionId, side);
            var clinicalShape = clinicalDataManager.Value.GetAudiogramShape(fittingSupport.Value.SessionId, side);

            return new SessionEvents.Audiograms(
                ac: ac,
                bc: bc,
                ucl: ul,
                inSitu: inSituAudiogram,
                audiogramSeverity: clinicalSeverity,
                audiogramShape: clinicalShape);
        }

        /// <summary>
        /// Joins points as "frequency:value" pairs separated by ", "; the int casts drop any
        /// fraction toward zero, so points (1000, 35.5) and (2000, 40) become "1000:35, 2000:40",
        /// and an empty sequence gives an empty string.
        /// </summary>
        private static string ToLoggerString(IEnumerable<AudiogramPoint> points)
        {
            return string.Join(", ", points.Select(point => ((int)point.Frequency) + ":" + ((int)point.Value)));
        }

        /// <summary>
        /// Casts the stored gender number to GenderId; Undefined maps to null, and any other value
        /// is logged by its enum name.
        /// </summary>
        private static string GetGenderString(OfficeClientData clientData)
        {
            GenderId genderId = (GenderId)clientData.Gender;
            return genderId == GenderId.Undefined
                ? null
                : genderId.ToString();
        }

        /// <summary>
        /// Only options tagged Selected for this side are considered; each acoustic type logs the
        /// value of its first matching option, or null when none matches.
        /// </summary>
        private SessionEvents.Acoustics CreateAcoustics(StrictSide side)
        {
            var acousticOptions = acousticsManager.Value.GetTaggedAcousticOptions(fittingSupport.Value.SessionId, side, AcousticOptionTag.Selected);
            var frequencyLowering = GetAcousticValue(acousticOptions, AcousticType.FrequencyLowering);
            var noiseReduction = GetAcousticValue(acousticOptions, AcousticType.NoiseReduction);
            var immittanceEar = GetAcousticValue(acousticOptions, AcousticType.TympanicMembraneType);
            var tinnitus = GetAcousticValue(acousticOptions, AcousticType.Tinnitus);
            var temporalDynamics = GetAcousticValue(acousticOptions, AcousticType.TemporalDynamics);
            return new SessionEvents.Acoustics(frequencyLowering, noiseReduction, immittanceEar, tinnitus, temporalDynamics);
        }

        private static string GetAcousticValue(AcousticOption[] acousticOptions, AcousticType acousticType)
        {
            return acousticOptions.FirstOrDefault(x => x.AcousticType == acousticType)?.Value;
        }

        /// <summary>
        /// Returns the program name to be used for logging. This method can be overridden in derived class
        /// </summary>
        /// <param name="program">The program template.</param>
        /// <param name="rationale">The rationale.</param>
        /// <param name="locale">The locale.</param>
        protected virtual string GetProgramName(ProgramTemplate program, Rationale rationale, string locale)
        {
            return programInfoProvider.Value.GetProgramDisplayString(program, rationale, false, null);
        }

        /// <summary>
        /// Returns an empty list when the side has no configuration. Otherwise it takes the first
        /// four programs, drops shadow programs, and numbers the rest by their position after
        /// filtering: for programs P1, P2 (shadow), P3, P4, P5 it logs P1, P3 and P4 in slots built
        /// from indexes 0, 1 and 2.
        /// </summary>
        private List<SessionEvents.Program> CreatePrograms(StrictSide side, InstrumentPrograms config, Trimmer[] trimmers)
        {
            if (config == null)
            {
                return new List<SessionEvents.Program>();
            }
            var programsToLog = config.Programs
                .Take(MaximumNumberOfPrograms)
                .Where(p => !p.ProgramValue.IsShadow)
                .Select((p, i) =>
                {
                    var name = GetProgramName(p.ProgramValue, p.RationaleValue, null);

                    // The index here comes from Select after Where, so it counts only the
                    // non-shadow programs kept so far.
                    var programSlot = ProgramManagerHelper.ToProgramSlot(i);

                    var noiseManagement = GetNoiseManagementValue(trimmers, programSlot, side);

                    var beamFormerPatternTrimmer = GetBeamFormerPatternTrimmer(trimmers, programSlot, side);

                    var beamformingMode = GetTrimmerValue(beamFormerPatternTrimmer);

                    var nrTransitionTrimmer = GetNRTransitionTrimmer(trimmers, programSlot, side);

                    var nrTransition = GetTrimmerValue(nrTransitionTrimmer);

                    return new SessionEvents.Program(
                           slot: programSlot.ToLocatorName(),
                           name: name,
                           noiseReduction: noiseManagement,
                           directionality: beamformingMode,
                           openSoundTrasitionState: nrTransition
                           );
                })
                .ToList();
            return programsToLog;
        }

        /// <summary>
        /// Returns null when the trimmer is missing, has no value or is read-only, so read-only
        /// settings are never logged.
        /// </summary>
        protected string GetTrimmerValue(Trimmer trimmer)
        {
            string trimmerValue = trimmer?.Value == null || trimmer.IsReadOnly
               ? null
               : trimmer.Value;
            return trimmerValue;
        }

        /// <summary>
        /// The logged value is read from the preference manager at the changed path, not from the
        /// event args, and is turned into text, with an empty string when the preference is null.
        /// Graph, input tone and locale paths get their own event types, in that order. Any other
        /// path yields a generic event unless IgnoredPreferences suppresses it, in which case null
        /// is returned and the caller must handle it.
        /// </summary>
        public UsageLoggingEventBase CreatePreferenceChangedEvent(PreferenceChangedEvent eventArgs)
        {
            var preference = preferenceManager.Value.GetPreference<object>(eventArgs.Path);
            var newValue = preference?.ToString() ?? string.Empty;

            if (eventArgs.Path.Equals(graphTypePath))
            {
                var graphSettingsChangedEvent = new GraphChangedEvent(GetFittingSessionIdForEvent(), newValue);

                return graphSettingsChangedEvent;
            }

            if (IsInputToneChanged(eventArgs.Path))
            {
                var inputToneChangedEvent = new InputToneChangedEvent(GetFittingSessionIdForEvent(), newValue);

                return inputToneChangedEvent;
            }

            if (eventArgs.Path.Equals(localePreferencePath))
            {
                var languageChangedEvent = new LanguageChangedEvent(GetFittingSessionIdForEvent(), newValue);

                return languageChangedEvent;
            }

            // Logged when the category is not listed, or when it is listed with a non-null element
            // array that does not contain this element; a category listed with null suppresses
            // every element in it.
            if (!IgnoredPreferences.ContainsKey(eventArgs.Path.Category) ||
                IgnoredPreferences[eventArgs.Path.Category] != null &&
                !IgnoredPreferences[eventArgs.Path.Category].Contains(eventArgs.Path.Element))
            {
                string value;
                // Arrays are logged as their elements joined by ", " instead of the array type
                // name that ToString would give.
                if (preference is Array collection)
                {
                    value = string.Join(", ", collection.Cast<object>());
                }
                else if (preference is Sideable<DateTime> dateValue)
                {
                    // Sideable dates are formatted with the invariant culture, so the logged text
                    // does not depend on the user's locale.
                    value = "Left: " + dateValue.Left.ToString(CultureInfo.InvariantCulture) + ", Right: " + dateValue.Right.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    value = newValue;
                }

                // The full path string identifies the preference in the generic event.
                var path = eventArgs.Path.FullPath;
                var preferenceChanged = new Galmeria.Phoenix.UsageLogging.PreferenceChangedEvent(GetFittingSessionIdForEvent(), path, value);
                return preferenceChanged;
            }

            return null;
        }

        public UsageLoggingEventBase CreateDialogOpenedEvent(string dialogViewName, string sourceViewName)
        {
            return new DialogOpenedEvent(GetFittingSessionIdForEvent(), dialogViewName, sourceViewName);
        }

        public UsageLoggingEventBase CreateFineTuningAssistantItemSelectionEvent(FineTuningAssistantPath fineTuningAssistantPath)
        {
            return new FineTuningAssistantItemSelectionEvent(GetFittingSessionIdForEvent(), fineTuningAssistantPath);
        }

        public UsageLoggingEventBase CreateInSituAudiometryToneStatisticsEvent(InSituAudiometryToneStatisticsEntry[][] data, bool isRemoteVisit)
        {
            return new InSituAudiometryToneStatisticsEvent(GetFittingSessionIdForEvent(), data, isRemoteVisit);
        }

        public UsageLoggingEventBase CreateReprescribeSettingsEvent(ReprescribeSettingsSelectedOption selectedOption)
        {
            return new ReprescribeSettingsOptionSelectedEvent(GetFittingSessionIdForEvent(), selectedOption);
        }

        public UsageLoggingEventBase CreateButtonClickedEvent(string button, string view, string extraId)
        {
            return new ButtonClickedEvent(GetFittingSessionIdForEvent(), button, view, extraId);
        }

        public UsageLoggingEventBase CreateLaunchInfoSheetEvent(string logicalName, string fileName)
        {
            return new LaunchInfoSheetEvent(GetFittingSessionIdForEvent(), logicalName, fileName);
        }

        /// <summary>
        /// Creates the Office Error User Action Taken Event
        /// </summary>
        /// <param name="officeError">The office error message.</param>
        /// <param name="userAction">The user action.</param>
        /// <param name="source">The source of the ERROR</param>
        /// <returns>The logging event.</returns>
        public UsageLoggingEventBase CreateOfficeErrorUserActionTakenEvent(string officeError, string userAction, string source)
        {
            var eventArgs = new OfficeErrorUserActionTakenEvent(GetFittingSessionIdForEvent(), officeError, userAction, source);
            return eventArgs;
        }

        /// <summary>
        /// Create the office error retry was successful event.
        /// </summary>
        /// <param name="officeError">The office error message</param>
        /// <param name="source">The source of the ERROR</param>
        /// <returns>The logging event.</returns>
        public UsageLoggingEventBase CreateOfficeErrorRetrySuccessfulEvent(string officeError, string source)
        {
            var eventArgs = new OfficeErrorRetrySuccessfulEvent(GetFittingSessionIdForEvent(), officeError, source);
            return eventArgs;
        }

        /// <summary>
        /// Create the office error occurred event.
        /// </summary>
        /// <param name="officeError">The office error message</param>
        /// <param name="source">The source of the ERROR</param>
        /// <returns>The logging event.</returns>
        public UsageLoggingEventBase CreateOfficeErrorOccuredEvent(string officeError, string source)
        {
            var eventArgs = new OfficeErrorOccuredEvent(GetFittingSessionIdForEvent(), officeError, source);
            return eventArgs;
        }

        public UsageLoggingEventBase CreateDemoFlexPricePointAppliedEvent(string newInternalInstrumentModel, string previousInternalInstrumentModel)
        {
            var eventArgs = new DemoFlexPricePointAppliedEvent(GetFittingSessionIdForEvent(), newInternalInstrumentModel, previousInternalInstrumentModel);
            return eventArgs;
        }

        public UsageLoggingEventBase CreateFittingSoftwareInstalledEvent(string installationMediaType, string installedWebView2Version)
        {
            // Not tied to a fitting session, so this event carries no session id.
            return new FittingSoftwareInstalledEvent(installationMediaType, installedWebView2Version);
        }

        public UsageLoggingEventBase CreateConflictResolutionSourceEvent(SettingSelection settingsSource, bool isDemoFlex)
        {
            return new ConflictResolutionSourceEvent(GetFittingSessionIdForEvent(), settingsSource, isDemoFlex);
        }

        public UsageLoggingEventBase CreateClientDatabaseSummaryEvent(DatabaseKind databaseKind, int numClients)
        {
            // Carries no session id; it reports only the database kind and the client count.
            return new ClientDatabaseSummaryEvent(databaseKind, numClients);
        }

        public UsageLoggingEventBase CreateWorkAreaEvent((int x, int y) displayHwResolution, double displayScale, (int width, int height) fswSize, bool isFswMaximized)
        {
            // Carries no session id; it records the display resolution, scaling and fitting
            // software window state.
            return new WorkAreaEvent(displayHwResolution, displayScale, fswSize, isFswMaximized);
        }
    }
}
