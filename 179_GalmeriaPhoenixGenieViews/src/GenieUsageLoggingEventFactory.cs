/*
 * Builds usage-logging event objects for the Genie views, on top of UsageLoggingEventFactoryBase.
 * Each public Create method builds a new event stamped with the current fitting session id from
 * GetFittingSessionIdForEvent and passes its arguments through unchanged. The explicit interface
 * members instead forward to base methods of the same name, which makes those base methods
 * reachable through IGenieUsageLoggingEventFactory or IUsageLoggingEventsFactory. The protected
 * overrides give the base class Genie-specific settings: preferences to ignore, trimmer paths to
 * track, when a preference change counts as an input tone change, how program names are localized,
 * and how noise suppression trimmers are found. Most dependencies arrive wrapped in Lazy, so each
 * one is created only on its first Value access.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Fitting.UsageLogging.Events;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings.UsageLogging;
using Galmeria.Phoenix.CommonUI.Support.UsageLogging;
using Galmeria.Phoenix.CommonUI.Support.UsageLogging.Events;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Core;
using Galmeria.Phoenix.UsageLogging;
using Galmeria.Phoenix.BusinessLogic;
using DeviceType = Galmeria.Phoenix.BusinessLogic.DetectConnectManager.DeviceType;
using PreferenceChangedEvent = Galmeria.Phoenix.CommonUI.Preferences.PreferenceChangedEvent;
using CommunicationErrorEvent = Galmeria.Phoenix.UsageLogging.CommunicationErrorEvent;

namespace Galmeria.Phoenix.GenieViews
{
    /// <summary>
    /// Registers one shared instance under both factory interfaces. Code that asks for either
    /// interface gets the same object, so every member here must tolerate callers from any part of
    /// the views.
    /// </summary>
    [Export(new[] { typeof(IGenieUsageLoggingEventFactory), typeof(IUsageLoggingEventsFactory) }, IsSingleton = true)]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "It is big, but this is because of the way it is designed. It is nature of factory classes but separation could be a code smell. Having same design as other shells we hold our code base simple.")]
    public sealed class GenieUsageLoggingEventFactory : UsageLoggingEventFactoryBase, IGenieUsageLoggingEventFactory, IUsageLoggingEventsFactory
    {
        // Reference path for IsInputToneChanged. Only its Category and Element are ever compared;
        // any other PreferencePath members are not set.
        private readonly PreferencePath signalTypePath = new() { Category = "Graph", Element = "SignalType" };

        // Keys are preference category names. Each value is either null or an array of element
        // names within that category, and the base class decides how each form is applied. Because
        // the getter is expression-bodied, every read builds a fresh dictionary, so a caller that
        // changes the returned map cannot affect later reads. Adding a key for a category that is
        // already listed would throw in the collection initializer on first access.
        protected override IDictionary<string, string[]> IgnoredPreferences => new Dictionary<string, string[]>
        {
            { "AutoFitPreferences", null },
            { "CommunicationMedium", null },
            { "ClientList", null },
            { "InstrumentSelection", null },
            { "Password", ["Password"] },
            { "Tinnitus", ["WasSafetyLevelExceeded", "WasAgeWarningAlreadyShown", "WasTinnitusVCSafetyLevelWarningAlreadyShown", "TinnitusBandsResolution3", "TinnitusBandsResolutionReduced"] },
            { "Controls", ["FittingBandsResolution3", "FittingBandsResolutionReduced"] },
        };

        // The auto-property initializer builds this array once, when the instance is constructed,
        // so the four paths stay fixed for the singleton's lifetime. Three paths are created for
        // the hearing instrument with Create, and one binaural fitting path is created with
        // CreateBinaural. Every path passes null as its second argument.
        protected override string[] TrimmerPaths { get; } = new[]
        {
            TrimmerPath.Create(SystemPart.HearingInstrument, null, "AuxDetection"),
            TrimmerPath.Create(SystemPart.HearingInstrument, null, "LocalControl", "VolumeControlOnOff"),
            TrimmerPath.Create(SystemPart.HearingInstrument, null, "IndicatorGeneral", "StartupBeepOnOff"),
            TrimmerPath.CreateBinaural(SystemPart.Fitting, null, "NoiseSuppression")
        };

        // Most services are passed to the base constructor still wrapped in Lazy, so nothing is
        // resolved here. The exceptions are audiogramDataProviderFactory, which is invoked right
        // away to create one AudiogramDataProvider for this instance, and logging. The base
        // constructor takes programInfoProvider after the audiogram provider, so the order of
        // arguments differs from the order of parameters.
        [ImportingConstructor]
        public GenieUsageLoggingEventFactory(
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
            Lazy<IProgramInfoProvider> programInfoProvider,
            AudiogramDataProvider.Factory audiogramDataProviderFactory,
            Lazy<IOfficeSystemInformationExtractor> officeSystemInformationExtractor,
            Lazy<ICommunicationDevicesProvider> communicationDevicesProvider,
            Lazy<ITelririaProgrammerManager> telririaProgrammerManager,
            [Instance(IsOptional = true)] Lazy<ILogging<GenieUsageLoggingEventFactory>> logging = null) : base(
                preferenceManager,
                officeClientManager,
                acousticsManager,
                clinicalDataManager,
                trimmerManager,
                programManager,
                conditionCatalog,
                phoenixVersion,
                uiResourceManager,
                transferSettingsLoggingProvider,
                fittingSupport,
                selectionSupport,
                audiogramDataProviderFactory(),
                programInfoProvider,
                officeSystemInformationExtractor,
                communicationDevicesProvider,
                telririaProgrammerManager,
                logging?.Value)
        {
        }

        // Reads the fitting session id when the event is created, not when it is logged, so the
        // event records whatever session is current at this call.
        public UsageLoggingEventBase CreatePrintDialogPreferencesOpenedEvent()
        {
            return new PrintDialogPreferencesOpenedEvent(GetFittingSessionIdForEvent());
        }

        // Along with the email and print variants below, receives the same report data array and
        // view name and differs only in the event type. This lets the logs tell apart the three
        // ways a report leaves the application.
        public UsageLoggingEventBase CreateReportSavedToPdfEvent(UsageLoggerReportData[] reportData, string viewName)
        {
            return new ReportSavedToPdfEvent(GetFittingSessionIdForEvent(), reportData, viewName);
        }

        public UsageLoggingEventBase CreateReportEmailCreatedEvent(UsageLoggerReportData[] reportData, string viewName)
        {
            return new ReportEmailCreatedEvent(GetFittingSessionIdForEvent(), reportData, viewName);
        }

        public UsageLoggingEventBase CreateReportPrintedEvent(UsageLoggerReportData[] reportData, string viewName)
        {
            return new ReportPrintedEvent(GetFittingSessionIdForEvent(), reportData, viewName);
        }

        // Reading TransferSettingsLoggingProvider.Value here resolves the lazy provider on first
        // use. GetHIParameters takes a snapshot of instrument parameters for the source and target
        // sessions at the moment the event is built. The event must therefore be created before
        // the transfer runs, or it would record the values after the transfer.
        public UsageLoggingEventBase CreateBeforeTransferActionInvokedEvent(string sourceSessionId, string targetSessionId)
        {
            return new BeforeTransferActionInvokedEvent(GetFittingSessionIdForEvent(), TransferSettingsLoggingProvider.Value.GetHIParameters(sourceSessionId, targetSessionId));
        }

        // The counterpart to the Before event: it captures GetTransferSettingsGain for the same
        // session pair, so it has to be created once the transfer has run.
        public UsageLoggingEventBase CreateAfterTransferActionInvokedEvent(string sourceSessionId, string targetSessionId)
        {
            return new AfterTransferActionInvokedEvent(GetFittingSessionIdForEvent(), TransferSettingsLoggingProvider.Value.GetTransferSettingsGain(sourceSessionId, targetSessionId));
        }

        public UsageLoggingEventBase CreatePreferencesNewTitlePageTemplateAddedEvent()
        {
            return new PreferencesNewTitlePageTemplateAddedEvent(GetFittingSessionIdForEvent());
        }

        // Records which title page template was removed through the id supplied by the caller.
        // Neither this method nor the Modified variant checks the id.
        public UsageLoggingEventBase CreatePreferencesTitlePageTemplateDeletedEvent(string templateId)
        {
            return new PreferencesTitlePageTemplateDeletedEvent(GetFittingSessionIdForEvent(), templateId);
        }

        public UsageLoggingEventBase CreatePreferencesTitlePageTemplateModifiedEvent(string templateId)
        {
            return new PreferencesTitlePageTemplateModifiedEvent(GetFittingSessionIdForEvent(), templateId);
        }

        // Takes a single report, whereas CreatePrintDialogPreviewOpenedEvent takes an array
        // covering several reports at once.
        public UsageLoggingEventBase CreatePrintDialogSinglePreviewOpenedEvent(UsageLoggerReportData reportData)
        {
            return new PrintDialogSinglePreviewOpenedEvent(GetFittingSessionIdForEvent(), reportData);
        }

        public UsageLoggingEventBase CreatePrintDialogPreviewOpenedEvent(UsageLoggerReportData[] reportData)
        {
            return new PrintDialogPreviewOpenedEvent(GetFittingSessionIdForEvent(), reportData);
        }

        public UsageLoggingEventBase CreateRevertNewSelectionCommandInvokedEvent()
        {
            return new RevertNewSelectionCommandInvokedEvent(GetFittingSessionIdForEvent());
        }

        public UsageLoggingEventBase CreateProceedWithNewSelectionCommandInvokedEvent()
        {
            return new ProceedWithNewSelectionCommandInvokedEvent(GetFittingSessionIdForEvent());
        }

        public UsageLoggingEventBase CreateShowTableOfFeaturesCommandInvokedEvent()
        {
            return new ShowTableOfFeaturesCommandInvokedEvent(GetFittingSessionIdForEvent());
        }

        public UsageLoggingEventBase CreateDetectCommandInvokedEvent()
        {
            return new DetectCommandInvokedEvent(GetFittingSessionIdForEvent());
        }

        // Explicit implementation that forwards to the base method. The member therefore appears
        // only through IGenieUsageLoggingEventFactory and not on the class's own public surface.
        // The lifespans sequence is passed on as given.
        UsageLoggingEventBase IGenieUsageLoggingEventFactory.CreateActivateBatteryCommandInvokedEvent(IEnumerable<int> lifespans)
        {
            return base.CreateActivateBatteryCommandInvokedEvent(lifespans);
        }

        // Sideable values carry separate left and right entries. A nullable indicator state allows
        // a side to report no state while hasInstrument still says whether that side is fitted.
        public UsageLoggingEventBase CreateFeedbackIndicatorStateEvent(string toolName, Sideable<bool?> feedbackIndicatorStates, Sideable<bool> hasInstrument)
        {
            return new FeedbackIndicatorStateEvent(GetFittingSessionIdForEvent(), toolName, feedbackIndicatorStates, hasInstrument);
        }

        // Uses the general PreferenceValueEvent with the name and value supplied by the caller
        // rather than a dedicated event type. Any preference could therefore be logged through
        // this method, whatever its name says.
        public UsageLoggingEventBase CreatePrefClassicalFeedbackLimitsEvent(string preferenceName, string value)
        {
            return new PreferenceValueEvent(GetFittingSessionIdForEvent(), preferenceName, value);
        }

        // The warnings sequence is handed to the event as given, so the caller controls whether it
        // is enumerated once or still live.
        public UsageLoggingEventBase CreateDetectConnectWarningsDisplayedEvent(IEnumerable<DetectConnectWarning> warnings, string view)
        {
            return new DetectConnectWarningsDisplayedEvent(GetFittingSessionIdForEvent(), warnings, view);
        }

        // Both fitting-bands members forward to the base implementations through the Genie
        // interface: one logs entering or leaving the tool along with the band count, and the
        // other logs the band count alone.
        UsageLoggingEventBase IGenieUsageLoggingEventFactory.CreateFittingBandsSelectionToolEvent(bool entered, int bands)
        {
            return base.CreateFittingBandsSelectionToolEvent(entered, bands);
        }

        UsageLoggingEventBase IGenieUsageLoggingEventFactory.CreateFittingBandsSelectionEvent(int bands)
        {
            return base.CreateFittingBandsSelectionEvent(bands);
        }

        // The count and the left and right selections are logged exactly as supplied, so they can
        // disagree with each other if the caller passes them that way.
        public UsageLoggingEventBase CreateDetectedInstrumentsDisplayedEvent(int instrumentsCount, string view, string leftSelected, string rightSelected)
        {
            return new DetectedInstrumentsDisplayedEvent(GetFittingSessionIdForEvent(), instrumentsCount, view, leftSelected, rightSelected);
        }

        // The left and right instrument correlation ids are nullable, so an event can be logged
        // when only one side, or neither side, has an id.
        public UsageLoggingEventBase CreateNewHiCorrelationIdCreatedEvent(string newCorrelationId, string oldCorrelationId, string? leftHiCorrelationId, string? rightHiCorrelationId)
        {
            return new NewHiCorrelationIdCreatedEvent(GetFittingSessionIdForEvent(), newCorrelationId, oldCorrelationId, leftHiCorrelationId, rightHiCorrelationId);
        }

        public UsageLoggingEventBase CreateDemoFlexFirmwareVersionMismatchEvent(Sideable<bool> areDemoFlexInstruments, Sideable<string> internalInstrumentModels, Sideable<string> firmwareVersions)
        {
            return new DemoFlexFirmwareVersionMismatchEvent(GetFittingSessionIdForEvent(), areDemoFlexInstruments, internalInstrumentModels, firmwareVersions);
        }

        // Same as the mismatch event above, except that firmware versions are given as a pair of
        // strings per side rather than one string per side.
        public UsageLoggingEventBase CreateDemoFlexFirmwareVersionMismatchFirmwareUpgradedEvent(Sideable<bool> areDemoFlexInstruments, Sideable<string> internalInstrumentModels, Sideable<(string, string)> firmwareVersions)
        {
            return new DemoFlexFirmwareVersionMismatchFirmwareUpgradedEvent(GetFittingSessionIdForEvent(), areDemoFlexInstruments, internalInstrumentModels, firmwareVersions);
        }

        // Because of the using alias, CommunicationErrorEvent here means the type from
        // Galmeria.Phoenix.UsageLogging. A null side lets an error be logged without attributing
        // it to the left or right instrument.
        public UsageLoggingEventBase CreateCommunicationErrorEvent(string programmingDevice, CommunicationErrorInfo communicationErrorInfo, StrictSide? side)
        {
            return new CommunicationErrorEvent(GetFittingSessionIdForEvent(), programmingDevice, communicationErrorInfo, side);
        }

        public UsageLoggingEventBase CreateSubNavigationForcedToUnpinEvent()
        {
            return new SubNavigationForcedToUnpinEvent(GetFittingSessionIdForEvent());
        }

        // Returns true only when both Category and Element match the signal type path exactly,
        // using ordinal, case-sensitive string equality. For example, Graph with SignalType gives
        // true, while Graph with a different element, or graph in lower case, gives false.
        // path.Category and path.Element must be non-null, because Equals is called on them.
        protected override bool IsInputToneChanged(PreferencePath path)
        {
            return path.Category.Equals(signalTypePath.Category) && path.Element.Equals(signalTypePath.Element);
        }

        // Looks up a localized display name, and the rationale takes precedence over the program.
        // When both are null, or both have a null name, the result is an empty string. The
        // null-conditional reads let a null rationale or a null program fall through to the next
        // case.
        protected override string GetProgramName(ProgramTemplate program, Rationale rationale, string locale)
        {
            var rationaleName = rationale?.Name;
            if (rationaleName != null)
            {
                // For example, a rationale named X gives the resource key
                // String.Common.Rationale.X, which is then resolved for the requested locale.
                var key = $"String.Common.Rationale.{rationaleName}";
                return PhoenixStringExtension.GetString(key, locale);
            }

            var programName = program?.Name;
            if (programName != null)
            {
                // Reached only when there is no rationale name. For example, a program named P is
                // looked up under String.Common.Program.P.
                return PhoenixStringExtension.GetString($"String.Common.Program.{programName}", locale);
            }

            return string.Empty;
        }

        // Finds the beam former pattern trimmer by name and program slot through
        // NoiseSuppressionTrimmerHelper.TryGetTrimmer, and returns whatever that helper yields.
        protected override Trimmer GetBeamFormerPatternTrimmer(IEnumerable<Trimmer> trimmers, ProgramSlot programSlot, StrictSide side)
        {
            return NoiseSuppressionTrimmerHelper.TryGetTrimmer(trimmers, "BeamFormerPattern", programSlot);
        }

        protected override Trimmer GetNRTransitionTrimmer(IEnumerable<Trimmer> trimmers, ProgramSlot programSlot, StrictSide side)
        {
            // Uses the same helper as the beam former lookup, with the name of the combined beam
            // former and noise reduction transition trimmer.
            return NoiseSuppressionTrimmerHelper.TryGetTrimmer(trimmers, "BeamFormerAndNoiseReductionTransition", programSlot);
        }

        protected override bool GetNoiseManagementValue(IEnumerable<Trimmer> trimmers, ProgramSlot programSlot, StrictSide side)
        {
            // The result is true only when GetTrimmerValue returns exactly On, compared with
            // case-sensitive string equality. Any other text, such as Off or on in lower case, or
            // a null value, gives false.
            var noiseManagementTrimmer = NoiseSuppressionTrimmerHelper.TryGetTrimmer(trimmers, "NoiseManagement", programSlot);

            if (GetTrimmerValue(noiseManagementTrimmer) == "On")
            {
                return true;
            }

            return false;
        }

        // Explicit interface members from here on forward unchanged to the base methods of the
        // same name. They exist so that IUsageLoggingEventsFactory callers reach the base
        // behavior, and none of them adds anything of its own. This one passes the BLE
        // connectivity map and the sides connected at the end of the session.
        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateSessionEndedEvent(IReadOnlyDictionary<DeviceType, ObservableSideable<bool>> bleConnectivityDevices, StrictSide[] connectedSides)
        {
            return base.CreateSessionEndedEvent(bleConnectivityDevices, connectedSides);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateHelpDataShownEvent(string fileName, string section)
        {
            return base.CreateHelpDataShownEvent(fileName, section);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateExternalToolLaunchedEvent(string toolName)
        {
            return base.CreateExternalToolLaunchedEvent(toolName);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreatePrintDialogNewTitlePageTemplateAddedEvent()
        {
            return base.CreatePrintDialogNewTitlePageTemplateAddedEvent();
        }

        // The source and target instruments are passed as Sideable pairs, so the base method gets
        // left and right keys for each.
        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateTransferSettingsBecameAvailableEvent(Sideable<InstrumentKey> sourceInstrument, Sideable<InstrumentKey> targetInstrument)
        {
            return base.CreateTransferSettingsBecameAvailableEvent(sourceInstrument, targetInstrument);
        }

        // Passes the session pair, the availability state and a free-text message unchanged.
        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateTransferSettingsAvailabilityInConflictResolutionEvent(string sourceSessionId, string targetSessionId, TransferSettingsAvailabilityInConflictResolution state, string message)
        {
            return base.CreateTransferSettingsAvailabilityInConflictResolutionEvent(sourceSessionId, targetSessionId, state, message);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreatePreconditionValidationFailedEvent(TransferSettingsValidationStatus validationStatus)
        {
            return base.CreatePreconditionValidationFailedEvent(validationStatus);
        }

        // Takes the user id as a Guid. CreateSessionStartedEvent below has the same signature and
        // also forwards directly to the base.
        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateInitializedEvent(Guid userId)
        {
            return base.CreateInitializedEvent(userId);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateStepChangedEvent(string stepName)
        {
            return base.CreateStepChangedEvent(stepName);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateToolChangedEvent(string toolName)
        {
            return base.CreateToolChangedEvent(toolName);
        }

        // The preference change arguments are forwarded as they are. Any filtering by
        // IgnoredPreferences, or input tone detection through IsInputToneChanged, is done by the
        // base method if it calls those overrides.
        UsageLoggingEventBase IUsageLoggingEventsFactory.CreatePreferenceChangedEvent(PreferenceChangedEvent eventArgs)
        {
            return base.CreatePreferenceChangedEvent(eventArgs);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateTinnitusSoundPlayedEvent(Trimmer trimmer)
        {
            return base.CreateTinnitusSoundPlayedEvent(trimmer);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateTinnitusMuteEvent(bool tinnitusMute)
        {
            return base.CreateTinnitusMuteEvent(tinnitusMute);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateDetectionCompletedEvent(string currentTool)
        {
            return base.CreateDetectionCompletedEvent(currentTool);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateSessionStartedEvent(Guid userId)
        {
            return base.CreateSessionStartedEvent(userId);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateSessionInvalidEvent()
        {
            return base.CreateSessionInvalidEvent();
        }

        // In the feedback manager events, sides lists the sides the action applies to and
        // connectedSides lists those connected at the time. Both arrays are passed to the base as
        // given.
        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateLeaveFeedbackManagerToolEvent(StrictSide[] sides, StrictSide[] connectedSides)
        {
            return base.CreateLeaveFeedbackManagerToolEvent(sides, connectedSides);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateFeedbackManagerMeasurementClearedEvent(StrictSide[] removedFromSides, string eventScope, StrictSide[] connectedSides)
        {
            return base.CreateFeedbackManagerMeasurementClearedEvent(removedFromSides, eventScope, connectedSides);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateFeedbackMeasurementLimitAcceptedEvent(StrictSide[] sides, string eventScope, StrictSide[] connectedSides)
        {
            return base.CreateFeedbackMeasurementLimitAcceptedEvent(sides, eventScope, connectedSides);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateFeedbackMeasurementStartedEvent(StrictSide[] sides, string eventScope, StrictSide[] connectedSides)
        {
            return base.CreateFeedbackMeasurementStartedEvent(sides, eventScope, connectedSides);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateDialogOpenedEvent(string dialogViewName, string sourceViewName)
        {
            return base.CreateDialogOpenedEvent(dialogViewName, sourceViewName);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateRealEarDataChangedEvent(string leftInput, string rightInput, string source)
        {
            return base.CreateRealEarDataChangedEvent(leftInput, rightInput, source);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateBcInclusionChangedEvent(bool bcInclusionValue, string source)
        {
            return base.CreateBcInclusionChangedEvent(bcInclusionValue, source);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateFineTuningAssistantItemSelectionEvent(FineTuningAssistantPath fineTuningAssistantPath)
        {
            return base.CreateFineTuningAssistantItemSelectionEvent(fineTuningAssistantPath);
        }

        // The tone statistics arrive as a jagged array of entries and are forwarded with the
        // remote visit flag, without being copied or checked.
        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateInSituAudiometryToneStatisticsEvent(InSituAudiometryToneStatisticsEntry[][] data, bool isRemoteVisit)
        {
            return base.CreateInSituAudiometryToneStatisticsEvent(data, isRemoteVisit);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateReprescribeSettingsEvent(ReprescribeSettingsSelectedOption selectedOption)
        {
            return base.CreateReprescribeSettingsEvent(selectedOption);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateButtonClickedEvent(string button, string view, string extraId)
        {
            return base.CreateButtonClickedEvent(button, view, extraId);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateLaunchInfoSheetEvent(string logicalName, string fileName)
        {
            return base.CreateLaunchInfoSheetEvent(logicalName, fileName);
        }

        // The three office error members below forward the error text and its source. The
        // user-action variant also passes the action taken.
        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateOfficeErrorUserActionTakenEvent(string officeError, string userAction, string source)
        {
            return base.CreateOfficeErrorUserActionTakenEvent(officeError, userAction, source);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateOfficeErrorRetrySuccessfulEvent(string officeError, string source)
        {
            return base.CreateOfficeErrorRetrySuccessfulEvent(officeError, source);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateOfficeErrorOccuredEvent(string officeError, string source)
        {
            return base.CreateOfficeErrorOccuredEvent(officeError, source);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateDemoFlexPricePointAppliedEvent(string newInternalInstrumentModel, string previousInternalInstrumentModel)
        {
            return base.CreateDemoFlexPricePointAppliedEvent(newInternalInstrumentModel, previousInternalInstrumentModel);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateSmartSpeakerModuleChangedEvent(StrictSide side)
        {
            return base.CreateSmartSpeakerModuleChangedEvent(side);
        }

        // Forwards the sides that were disconnected along with the reason for the disconnection.
        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateHiDisconnectedEvent(StrictSide[] sides, DisconnectionReason reason)
        {
            return base.CreateHiDisconnectedEvent(sides, reason);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateHiConnectedSidesChangedEvent(InstrumentStatus leftInstrumentStatus, InstrumentStatus rightInstrumentStatus)
        {
            return base.CreateHiConnectedSidesChangedEvent(leftInstrumentStatus, rightInstrumentStatus);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateDemoFlexPricePointMismatchDetectedEvent(InstrumentKey leftSelectInstrument, InstrumentKey rightSelectInstrument)
        {
            return base.CreateDemoFlexPricePointMismatchDetectedEvent(leftSelectInstrument, rightSelectInstrument);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateDemoFlexIsInstrumentInFirmwareUpdateProcessDetectedEvent()
        {
            return base.CreateDemoFlexIsInstrumentInFirmwareUpdateProcessDetectedEvent();
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateDemoFlexFirmwarePackageProgrammingFailedEvent(UpgradeError upgradeError)
        {
            return base.CreateDemoFlexFirmwarePackageProgrammingFailedEvent(upgradeError);
        }

        // Forwards the installation media type and the installed WebView2 version as strings.
        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateFittingSoftwareInstalledEvent(string installationMediaType, string installedWebView2Version)
        {
            return base.CreateFittingSoftwareInstalledEvent(installationMediaType, installedWebView2Version);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateConflictResolutionSourceEvent(SettingSelection settingsSource, bool isDemoFlex)
        {
            return base.CreateConflictResolutionSourceEvent(settingsSource, isDemoFlex);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateSelectFamilyCommandInvokedEvent(string family, string previousFamily, HearingInstrumentStatus leftInstrumentStatus, HearingInstrumentStatus rightInstrumentStatus)
        {
            return base.CreateSelectFamilyCommandInvokedEvent(family, previousFamily, leftInstrumentStatus, rightInstrumentStatus);
        }

        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateClientDatabaseSummaryEvent(DatabaseKind databaseKind, int numClients)
        {
            return base.CreateClientDatabaseSummaryEvent(databaseKind, numClients);
        }

        // Sizes are passed as integer pairs: the display hardware resolution and the window size.
        // The display scale and whether the window was maximized are passed along with them.
        UsageLoggingEventBase IUsageLoggingEventsFactory.CreateWorkAreaEvent((int, int) displayHwResolution, double displayScale, (int, int) fswSize, bool wasFswMaximized)
        {
            return base.CreateWorkAreaEvent(displayHwResolution, displayScale, fswSize, wasFswMaximized);
        }
    }
}
