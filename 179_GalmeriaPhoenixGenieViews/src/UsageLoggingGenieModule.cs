/*
 * Turns calls from Genie views into usage-logging events. Each public method builds an event
 * through the Genie event factory inside a lambda and hands it to the base class's TrackEvent.
 * Some methods first check a condition through EvaluateCondition. The class extends
 * UsageLoggingModuleBase, passes most constructor dependencies on to it, and keeps five of them
 * for its own methods. State is shared through the base members CurrentTool and
 * CurrentOrganizerStep: LogToolChangedEvent sets CurrentTool, LogReprescribeSettingsSelectedOption
 * reads it, and ShouldLogStepChangedEvent compares against CurrentOrganizerStep.
 * LogFeedbackIndicatorState is the one method that gathers data itself, from preferences,
 * connected sides and the feedback managers, before logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.FeedbackIndicatorManager;
using Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager;
// using Galmeria.Phoenix.BusinessLogic.FineTuningAssistantManager; (no part holds this namespace)
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.BusinessLogic.TinnitusManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsManager;
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.CommonUI.LogicalName; (no part holds this namespace)
using Galmeria.Phoenix.CommonUI.Preferences;
// using Galmeria.Phoenix.CommonUI.ScreenController; (no part holds this namespace)
using Galmeria.Phoenix.CommonUI.Shell;
// using Galmeria.Phoenix.CommonUI.SideComparator; (no part holds this namespace)
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
using Galmeria.Phoenix.CommonUI.Support.Fitting.UsageLogging;
using Galmeria.Phoenix.CommonUI.Support.UsageLogging;
using Galmeria.Phoenix.CommonUI.Support.UsageLogging.Events;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings.UsageLogging;
using Galmeria.Phoenix.UsageLogging;
using Galmeria.Phoenix.GenieViews.CommunicationError;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;

namespace Galmeria.Phoenix.GenieViews
{
    /// <summary>
    /// Exported under five contracts with IsSingleton set, so the CurrentTool state touched here is
    /// meant to be shared by every importer. The Genie factory reaches the base through a new Lazy
    /// of the base factory type whose value is eventsFactory.Value. Base and subclass therefore use
    /// the same factory object, and neither resolves it before first use. The logging dependency is
    /// optional and defaults to null when not supplied.
    /// </summary>
    [Export(
        typeof(IUsageLoggingCommon),
        typeof(IUsageLogger),
        typeof(ITransferSettingsUsageLogger),
        typeof(IKnowCorrelationId),
        typeof(IPhoenixModule),
        IsSingleton = true)]
    [method: ImportingConstructor]
    public class UsageLoggingGenieModule(
        IModuleSupport moduleSupport,
        Lazy<IFittingSupport> fittingSupport,
        Lazy<IPhoenixVersion> phoenixVersion,
        Lazy<IPreferenceManager> preferenceManager,
        Lazy<IKnowConnectedSides> knowConnectedSides,
        Lazy<IConnectivityDeviceManager> deviceManager,
        Lazy<ITrimmerManager> trimmerManager,
        Lazy<IGenieUsageLoggingEventFactory> eventsFactory,
        Lazy<IApplicationUsageLogging> usageLogging,
        Lazy<IAppConfiguration> appConfiguration,
        Lazy<IFeedbackIndicatorManager> feedbackIndicatorManager,
        Lazy<IFeedbackLimitManager> feedbackLimitManager,
        Lazy<IGlobalizationSupport> globalizationSupport,
        Lazy<ISessionManager> sessionManager,
        Lazy<ILogEventsOnUsageLoggingReady[]> startEventLoggers,
        Lazy<IEnumerable<IListKnownGodzillaEvents>> listKnownGodzillaEvents,
        [Instance(IsOptional = true)] Lazy<ILogging<UsageLoggingModuleBase>>? logging = null)
        : UsageLoggingModuleBase(
              moduleSupport,
              fittingSupport,
              phoenixVersion,
              preferenceManager,
              knowConnectedSides,
              deviceManager,
              trimmerManager,
              new Lazy<IUsageLoggingEventsFactory>(() => eventsFactory.Value),
              usageLogging,
              appConfiguration,
              globalizationSupport,
              sessionManager,
              startEventLoggers,
              listKnownGodzillaEvents,
              logging), IUsageLogger, IUsageLoggingCommon, ITransferSettingsUsageLogger
    {
        // These fields capture primary-constructor parameters that are also handed to the base.
        // Methods here read only the fields, and each Lazy is resolved the first time one of its
        // members is needed.
        private readonly Lazy<IPreferenceManager> preferenceManager = preferenceManager;
        private readonly Lazy<IKnowConnectedSides> knowConnectedSides = knowConnectedSides;
        private readonly Lazy<IGenieUsageLoggingEventFactory> eventsFactory = eventsFactory;
        private readonly Lazy<IFeedbackIndicatorManager> feedbackIndicatorManager = feedbackIndicatorManager;
        private readonly Lazy<IFeedbackLimitManager> feedbackLimitManager = feedbackLimitManager;

        // Each get builds a new PreferencePath, so callers never share or mutate one instance.
        // Category and Element together select the stored preference.
        protected override PreferencePath UsageLoggingPath => new()
        {
            Category = "ActivityLogging",
            Element = "UsageLog"
        };

        protected override string ClientStep => "ClientStep";

        // Same category as the usage-log path; only Element differs.
        protected override PreferencePath UserIdPreferencePath => new()
        {
            Category = "ActivityLogging",
            Element = "UserId"
        };

        // Same category again, distinguished by Element alone.
        protected override PreferencePath InstallationIdPreferencePath => new()
        {
            Category = "ActivityLogging",
            Element = "InstallationId"
        };

        // The factory call sits inside a lambda, so neither eventsFactory.Value nor the event is
        // touched on this line. Whether and when the event is built is decided by TrackEvent; the
        // same holds for every logging method below.
        public void LogCommandDetectInvoked() => TrackEvent(() => eventsFactory.Value.CreateDetectCommandInvokedEvent());

        public void LogCommandShowTableOfFeaturesInvoked() => TrackEvent(() => eventsFactory.Value.CreateShowTableOfFeaturesCommandInvokedEvent());

        public void LogCommandProceedWithNewSelectionInvoked() => TrackEvent(() => eventsFactory.Value.CreateProceedWithNewSelectionCommandInvokedEvent());

        public void LogCommandRevertNewSelectionInvoked() => TrackEvent(() => eventsFactory.Value.CreateRevertNewSelectionCommandInvokedEvent());

        // The lifespans sequence is not materialized here, so any enumeration happens inside the
        // factory when the lambda runs.
        public void LogCommandActivateBatteryInvoked(IEnumerable<int> lifespans) => TrackEvent(
            () => eventsFactory.Value.CreateActivateBatteryCommandInvokedEvent(lifespans));

        public void LogFittingBandsSelectionTool(bool entered, int bands) => TrackEvent(() => eventsFactory.Value.CreateFittingBandsSelectionToolEvent(entered, bands));

        public void LogFittingBandsSelection(int bands) => TrackEvent(() => eventsFactory.Value.CreateFittingBandsSelectionEvent(bands));

        // The jagged array reference is captured by the lambda, not copied. Changes the caller
        // makes before the lambda runs are seen by the factory.
        public void LogInSituAudiometryToneStatisticsEvent(InSituAudiometryToneStatisticsEntry[][] data, bool isRemoteVisit)
            => TrackEvent(() => eventsFactory.Value.CreateInSituAudiometryToneStatisticsEvent(data, isRemoteVisit));

        // Logs nothing unless the current tool is in-situ audiometry. This couples it to
        // LogToolChangedEvent, which is what sets CurrentTool.
        public void LogReprescribeSettingsSelectedOption(ReprescribeSettingsSelectedOption selectedOption)
        {
            // Ordinal string comparison. Example: after LogToolChangedEvent("InSituAudiometry")
            // the event is tracked, and after any other tool name the call is a no-op.
            if (CurrentTool == "InSituAudiometry")
            {
                TrackEvent(() => eventsFactory.Value.CreateReprescribeSettingsEvent(selectedOption));
            }
        }

        // sourceViewName is null when the caller omits it, and that null is passed to the factory
        // unchanged.
        public void DialogOpened(string dialogViewName, string? sourceViewName = null)
            => TrackEvent(() => eventsFactory.Value.CreateDialogOpenedEvent(dialogViewName, sourceViewName));

        public void PrintDialogPreferencesOpened()
            => TrackEvent(() => eventsFactory.Value.CreatePrintDialogPreferencesOpenedEvent());

        public void PrintDialogSinglePreviewOpened(UsageLoggerReportData reportData)
            => TrackEvent(() => eventsFactory.Value.CreatePrintDialogSinglePreviewOpenedEvent(reportData));

        public void PrintDialogPreviewOpened(UsageLoggerReportData[] reportsData)
            => TrackEvent(() => eventsFactory.Value.CreatePrintDialogPreviewOpenedEvent(reportsData));

        public void ReportSavedToPdf(UsageLoggerReportData[] reportsData, string viewName)
            => TrackEvent(() => eventsFactory.Value.CreateReportSavedToPdfEvent(reportsData, viewName));

        public void ReportEmailCreated(UsageLoggerReportData[] reportsData, string viewName)
            => TrackEvent(() => eventsFactory.Value.CreateReportEmailCreatedEvent(reportsData, viewName));

        public void ReportPrinted(UsageLoggerReportData[] reportsData, string viewName)
            => TrackEvent(() => eventsFactory.Value.CreateReportPrintedEvent(reportsData, viewName));

        // The condition is evaluated inside the lambda, so it is checked when TrackEvent runs it,
        // not at call time. When it is false the lambda yields null instead of an event. This
        // method passes true as the third EvaluateCondition argument, where the other
        // transfer-settings methods pass false.
        public void BeforeTransferActionInvoked(string sourceSessionId, string targetSessionId) =>
            TrackEvent(() => EvaluateCondition("IsTransferSettingsEnabled", null, true)
                ? eventsFactory.Value.CreateBeforeTransferActionInvokedEvent(
                    sourceSessionId,
                    targetSessionId)
                : null);

        // Gated like BeforeTransferActionInvoked but with false as the third argument. When the
        // condition fails the lambda returns null.
        public void LogTransferSettingsBecameAvailable(Sideable<InstrumentKey> sourceInstrument, Sideable<InstrumentKey> targetInstrument) =>
            TrackEvent(() => EvaluateCondition("IsTransferSettingsEnabled", null, false)
                ? eventsFactory.Value.CreateTransferSettingsBecameAvailableEvent(sourceInstrument, targetInstrument)
                : null);

        public void LogTransferSettingsAvailabilityInConflictResolution(string sourceSessionId, string targetSessionId, TransferSettingsAvailabilityInConflictResolution state, string message) =>
            TrackEvent(() => EvaluateCondition("IsTransferSettingsEnabled", null, false)
                ? eventsFactory.Value.CreateTransferSettingsAvailabilityInConflictResolutionEvent(sourceSessionId, targetSessionId, state, message)
                : null);

        // Unlike the surrounding transfer-settings methods, this event is not gated on
        // IsTransferSettingsEnabled.
        public void LogPreconditionValidationFailed(TransferSettingsValidationStatus validationStatus) =>
            TrackEvent(() => eventsFactory.Value.CreatePreconditionValidationFailedEvent(validationStatus));

        // Same gate and third argument as LogTransferSettingsBecameAvailable, so before and after
        // transfer events can differ in whether they are produced.
        public void AfterTransferActionInvoked(string sourceSessionId, string targetSessionId) =>
            TrackEvent(() => EvaluateCondition("IsTransferSettingsEnabled", null, false)
                ? eventsFactory.Value.CreateAfterTransferActionInvokedEvent(
                    sourceSessionId,
                    targetSessionId)
                : null);

        public void PreferencesTitlePageTemplateDeleted(string templateId)
            => TrackEvent(() => eventsFactory.Value.CreatePreferencesTitlePageTemplateDeletedEvent(templateId));

        public void PreferencesTitlePageTemplateAddNewAction()
            => TrackEvent(() => eventsFactory.Value.CreatePreferencesNewTitlePageTemplateAddedEvent());

        public void PrintDialogTitlePageTemplateAddNewAction()
            => TrackEvent(() => eventsFactory.Value.CreatePrintDialogNewTitlePageTemplateAddedEvent());

        public void PreferencesTitlePageTemplateModifyAction(string templateId)
            => TrackEvent(() => eventsFactory.Value.CreatePreferencesTitlePageTemplateModifiedEvent(templateId));

        // Can produce two independent events: a feedback-indicator state event and a
        // classic-feedback-limits preference event. Both sit behind the initial tool condition,
        // which receives task as its argument.
        public override void LogFeedbackIndicatorState(string organizerStep, string task)
        {
            // Returning here also skips the preference event logged on session save below.
            if (!EvaluateCondition("IsFeedbackIndicatorEnabledInTool", task))
            {
                return;
            }

            // Ordinal comparisons on organizerStep and task, so a null organizerStep throws before
            // anything is logged. The && chain means the connected sides are only queried once
            // feature support is confirmed. Example: ("SessionExit", "SessionSaved") with support
            // and one connected side enters this block; ("SessionExit", "Other") does not.
            if ((organizerStep.Equals("FittingStep")
                 || (organizerStep.Equals("SessionExit")
                     && task.Equals("SessionSaved")))
                && HasFeedbackIndicatorSupport
                && knowConnectedSides.Value.ConnectedSides.Any())
            {
                // Both sides are queried even if only one is connected. A side stays null when
                // risk assessment is off, that is when the classic feedback limits preference is
                // on.
                var persistedRisk = new Sideable<bool?>
                {
                    Left = IsFeedbackRiskAssessmentEnabled
                        ? feedbackIndicatorManager.Value.HasPersistedRisk(FittingSupport.Value.SessionId, StrictSide.Left)
                        : null,
                    Right = IsFeedbackRiskAssessmentEnabled
                        ? feedbackIndicatorManager.Value.HasPersistedRisk(FittingSupport.Value.SessionId, StrictSide.Right)
                        : null,
                };

                // A connected side whose current-program feedback limit comes from TransferIns is
                // reported as null, overriding any persisted risk read above. This version's sources
                // are Predicted and Measured only: no source is TransferIns, so no side is overridden.
                knowConnectedSides.Value.ConnectedSides
                    .Where(s => feedbackLimitManager.Value.GetSource(
                               FittingSupport.Value.SessionId,
                               s,
                               ProgramSlot.Current) is not (FeedbackLimitSource.Predicted or FeedbackLimitSource.Measured))
                    .ForEach(side => persistedRisk.Assign(side, (bool?)null));

                // Flags which sides were connected when the event was built. The event factory
                // gets this beside persistedRisk, which has a value for both sides.
                var connectedSides = new Sideable<bool>
                {
                    Left = knowConnectedSides.Value.ConnectedSides.Contains(StrictSide.Left),
                    Right = knowConnectedSides.Value.ConnectedSides.Contains(StrictSide.Right),
                };

                // task, not organizerStep, is what the factory records. The two Sideable objects
                // are built eagerly above, unlike the lambda-deferred factory call.
                TrackEvent(() => eventsFactory.Value.CreateFeedbackIndicatorStateEvent(
                               task,
                               persistedRisk,
                               connectedSides));
            }

            // Independent of the block above. On a session save it logs even when the feedback
            // indicator is unsupported or no side is connected, as long as the early return was
            // not taken.
            if (organizerStep.Equals("SessionExit")
                && task.Equals("SessionSaved"))
            {
                // Logs the preference path as text and its current bool value via bool.ToString,
                // so the value is "True" or "False".
                TrackEvent(() => eventsFactory.Value.CreatePrefClassicalFeedbackLimitsEvent(
                               GraphPreferencePaths.ShowClassicFeedbackLimits.ToString(),
                               preferenceManager.Value.GetPreference<bool>(GraphPreferencePaths.ShowClassicFeedbackLimits).ToString()));
            }
        }

        // Evaluated again on every read, since it is a property, not a cached field.
        private bool HasFeedbackIndicatorSupport => EvaluateCondition("IsFeedbackIndicatorAvailable", null, false);

        // Risk assessment counts as enabled exactly when the classic feedback limits preference is
        // off. The preference is reread on each access, so building persistedRisk reads it twice.
        private bool IsFeedbackRiskAssessmentEnabled =>
            !preferenceManager.Value.GetPreference<bool>(GraphPreferencePaths.ShowClassicFeedbackLimits);

        public void LogFineTuningAssistantItemSelected(FineTuningAssistantPath fineTuningAssistantPath)
            => TrackEvent(() => eventsFactory.Value.CreateFineTuningAssistantItemSelectionEvent(fineTuningAssistantPath));

        public void DetectConnectWarningsDisplayed(IEnumerable<DetectConnectWarning> warnings, string view)
            => TrackEvent(() => eventsFactory.Value.CreateDetectConnectWarningsDisplayedEvent(warnings, view));

        public void DetectedInstrumentsDisplayed(int instrumentsCount, string view, string leftSelected, string rightSelected)
            => TrackEvent(() => eventsFactory.Value.CreateDetectedInstrumentsDisplayedEvent(instrumentsCount, view, leftSelected, rightSelected));

        public void ButtonClicked(string button, string view, string extraId)
            => TrackEvent(() => eventsFactory.Value.CreateButtonClickedEvent(button, view, extraId));

        // communicationErrorData is dereferenced inside the lambda, so a null argument throws only
        // when TrackEvent runs it, not here.
        public void LogCommunicationError(string programmingDevice, CommunicationErrorData communicationErrorData)
            => TrackEvent(() => eventsFactory.Value.CreateCommunicationErrorEvent(
                              programmingDevice,
                              communicationErrorData.ErrorInfo,
                              communicationErrorData.Side));

        // Order matters: the tool-changed event is tracked before CurrentTool is updated. After
        // this returns, LogReprescribeSettingsSelectedOption sees the new tool.
        public void LogToolChangedEvent(string toolName)
        {
            TrackEvent(() => eventsFactory.Value.CreateToolChangedEvent(toolName));
            CurrentTool = toolName;
        }

        // stepName is always set to the event's step, even when the result is false. Returns true
        // only when the step differs from CurrentOrganizerStep. Example: current "FittingStep" and
        // an event for "FittingStep" gives false, while "SessionExit" gives true.
        protected override bool ShouldLogStepChangedEvent(NavigationChangedEvent e, out string stepName)
        {
            stepName = e.OrganizerStep;
            return e.OrganizerStep != CurrentOrganizerStep;
        }

        public void OfficeErrorUserActionTaken(string officeError, string userAction, string source)
            => TrackEvent(() => eventsFactory.Value.CreateOfficeErrorUserActionTakenEvent(officeError, userAction, source));

        public void OfficeErrorRetrySuccessful(string officeError, string source)
            => TrackEvent(() => eventsFactory.Value.CreateOfficeErrorRetrySuccessfulEvent(officeError, source));

        public void OfficeErrorOccured(string officeError, string source)
            => TrackEvent(() => eventsFactory.Value.CreateOfficeErrorOccuredEvent(officeError, source));

        public void DemoFlexPricePointApplied(string newInternalInstrumentModel, string previousInternalInstrumentModel)
            => TrackEvent(() => eventsFactory.Value.CreateDemoFlexPricePointAppliedEvent(newInternalInstrumentModel, previousInternalInstrumentModel));

        public void LogConflictResolutionSource(SettingSelection settingsSource, bool isDemoFlex)
            => TrackEvent(() => eventsFactory.Value.CreateConflictResolutionSourceEvent(settingsSource, isDemoFlex));

        public void LogDemoFlexFirmwareVersionMismatch(Sideable<bool> areDemoFlexInstruments, Sideable<string?> internalInstrumentModels, Sideable<string?> firmwareVersions)
            => TrackEvent(() => eventsFactory.Value.CreateDemoFlexFirmwareVersionMismatchEvent(areDemoFlexInstruments, internalInstrumentModels, firmwareVersions));

        public void LogDemoFlexFirmwareVersionMismatchFirmwareUpgraded(Sideable<bool> areDemoFlexInstruments, Sideable<string?> internalInstrumentModels, Sideable<(string Before, string? After)> firmwareVersions)
            => TrackEvent(() => eventsFactory.Value.CreateDemoFlexFirmwareVersionMismatchFirmwareUpgradedEvent(areDemoFlexInstruments, internalInstrumentModels, firmwareVersions));

        // Takes no arguments; the factory decides what the event carries.
        public void SubNavigationForcedToUnpin() =>
            TrackEvent(() => eventsFactory.Value.CreateSubNavigationForcedToUnpinEvent());

        #region IUsageLogger Impl
        // Explicit implementations, reachable only through an interface-typed reference. Each
        // forwards to the base member of the same name, adding no logic of its own.
        void IUsageLogger.LogSessionEnded() => LogSessionEnded();

        // The sides array is forwarded as the same reference.
        void IUsageLogger.LeaveFeedbackManagerTool(StrictSide[] sides) => LeaveFeedbackManagerTool(sides);

        void IUsageLogger.FeedbackMeasurementLimitAccepted(StrictSide[] sides, string eventScope) =>
            FeedbackMeasurementLimitAccepted(sides, eventScope);

        void IUsageLogger.RealEarDataChanged(string leftInput, string rightInput, string source) =>
            RealEarDataChanged(leftInput, rightInput, source);
        #endregion

        #region IUsageLoggingCommon Explicit Impl
        // Explicitly implemented to prevent more than one interface been ambiguously implemented
        void IUsageLoggingCommon.LogHelpData(string fileName, string section) => LogHelpData(fileName, section);

        // Forwards the tool name to the base unchanged; no CurrentTool update happens here, unlike
        // LogToolChangedEvent.
        void IUsageLoggingCommon.LogExternalTool(string toolName) => LogExternalTool(toolName);

        void IUsageLoggingCommon.BcInclusionChanged(bool bcInclusionValue, BcInclusionSource source) =>
            BcInclusionChanged(bcInclusionValue, source);

        void IUsageLoggingCommon.LaunchInfoSheet(string logicalName, string fileName) =>
            LaunchInfoSheet(logicalName, fileName);

        void IUsageLoggingCommon.FeedbackMeasurementCleared(StrictSide[] sides, string eventScope) =>
            FeedbackMeasurementCleared(sides, eventScope);

        void IUsageLoggingCommon.LogDemoFlexWizardOpened() => LogDemoFlexWizardOpened();

        void IUsageLoggingCommon.LogDemoFlexWizardForceOpened() => LogDemoFlexWizardForceOpened();

        // The reason is forwarded unchanged with the affected sides.
        void IUsageLoggingCommon.LogHiDisconnect(StrictSide[] sides, DisconnectionReason reason) =>
            LogHiDisconnect(sides, reason);

        void IUsageLoggingCommon.LogDemoFlexPricePointMismatchDetected(
            InstrumentKey leftSelectInstrument,
            InstrumentKey rightSelectInstrument) =>
            LogDemoFlexPricePointMismatchDetected(leftSelectInstrument, rightSelectInstrument);

        void IUsageLoggingCommon.LogDemoFlexFirmwarePackageProgrammingFailedEvent(UpgradeError upgradeError) =>
            LogDemoFlexFirmwarePackageProgrammingFailedEvent(upgradeError);

        void IUsageLoggingCommon.LogDemoFlexIsInstrumentInFirmwareUpdateProcessDetected() =>
            LogDemoFlexIsInstrumentInFirmwareUpdateProcessDetected();

        // Both instrument statuses and the previous family go to the base as given, with no
        // comparison done here.
        void IUsageLoggingCommon.LogCommandSelectFamilyInvoked(string family, string previousFamily, HearingInstrumentStatus leftInstrumentStatus, HearingInstrumentStatus rightInstrumentStatus)
            => LogCommandSelectFamilyInvoked(family, previousFamily, leftInstrumentStatus, rightInstrumentStatus);

        void IUsageLoggingCommon.LogHiConnectedSidesChanged(InstrumentStatus leftInstrumentStatus, InstrumentStatus rightInstrumentStatus)
            => LogHiConnectedSidesChanged(leftInstrumentStatus, rightInstrumentStatus);

        // Both tuples are ordered width then height, as the base's LogWorkArea takes them.
        void IUsageLoggingCommon.LogWorkArea((int Width, int Height) displayHwResolution, double displayScale, (int Width, int Height) fswSize, bool isFswMaximized)
            => LogWorkArea(displayHwResolution, displayScale, fswSize, isFswMaximized);
        #endregion
    }
}
