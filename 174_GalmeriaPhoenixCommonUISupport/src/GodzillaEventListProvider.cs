/*
 * Publishes, through the composition container, a fixed list of usage logging event types, each
 * paired with the event version it is expected to report. GetWhitelistedEvents is a lazy iterator:
 * entries are produced only as a caller enumerates, and each new enumeration runs the method again
 * from the top and builds fresh Version objects. The name half of each pair comes from
 * Type.FullName, so it follows the class if it is renamed or moved to another namespace. The
 * version half is written out by hand, and for every event class shown here it equals that class's
 * EventVersion override. Nullable reference checking is switched on for the whole file.
 */
#nullable enable

using System;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.CommonUI.Support.Fitting.UsageLogging.Events;
using Galmeria.Phoenix.CommonUI.Support.UsageLogging;
using Galmeria.Phoenix.CommonUI.Support.UsageLogging.Events;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.UsageLogging;

namespace Galmeria.Phoenix.CommonUI.Support // the part's namespace (Galmeria.Phoenix.Application.CommonUI would hide Galmeria.Phoenix.CommonUI from 181's CommonUI.Module names)
{
    /// <summary>
    /// Export registers this class under the IListKnownGodzillaEvents contract, so consumers obtain
    /// the list by importing that interface rather than by naming this class.
    /// </summary>
    [Export(typeof(IListKnownGodzillaEvents))]
    public class GodzillaEventListProvider : IListKnownGodzillaEvents
    {
        /// <summary>
        /// Returns tuples of (namespace-qualified type name, version) in the order the yield
        /// statements appear. Nothing is cached, so a caller that walks the sequence more than once
        /// repeats all 81 yields and allocations each time. Copying it once with ToList avoids that
        /// repeated work.
        /// </summary>
        public IEnumerable<(string, Version)> GetWhitelistedEvents()
        {
            yield return (typeof(ActivateBatteryCommandInvokedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(AfterTransferActionInvokedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(BcInclusionChangedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(BeforeTransferActionInvokedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(ButtonClickedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(ClientDatabaseSummaryEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(CommunicationErrorEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(ConflictResolutionSourceEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(DemoFlexFirmwarePackageProgrammingFailedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(DemoFlexFirmwareVersionMismatchEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(DemoFlexFirmwareVersionMismatchFirmwareUpgradedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(DemoFlexIsInstrumentInFirmwareUpdateProcessDetectedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(DemoFlexPricePointAppliedEvent).FullName, new Version(1, 1, 0, 0));
            yield return (typeof(DemoFlexPricePointMismatchDetectedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(DetectCommandInvokedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(DetectConnectWarningsDisplayedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(DetectedInstrumentsDisplayedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(DetectionCompletedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(DialogOpenedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(ExternalToolLaunchedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(FeedbackIndicatorStateEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(FeedbackLimitEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(FineTuningAssistantItemSelectionEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(FittingBandsSelectionEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(FittingBandsSelectionToolEvent).FullName, new Version(1, 0, 0, 0));
            // Like the price point entry, this one is listed at 1.1.0.0. The number is the literal
            // written on this line and is not read from the class at run time.
            yield return (typeof(FittingSoftwareInstalledEvent).FullName, new Version(1, 1, 0, 0));
            yield return (typeof(GraphChangedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(HelpDataShownEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(HiConnectedSidesChangedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(HiDisconnectedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(InputToneChangedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(InSituAudiometryToneStatisticsEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(LanguageChangedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(LaunchInfoSheetEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(NewHiCorrelationIdCreatedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(OfficeErrorOccuredEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(OfficeErrorRetrySuccessfulEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(OfficeErrorUserActionTakenEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(PreconditionValidationFailedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(PreferenceChangedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(PreferencesNewTitlePageTemplateAddedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(PreferencesTitlePageTemplateDeletedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(PreferencesTitlePageTemplateModifiedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(PreferenceValueEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(PrintDialogNewTitlePageTemplateAddedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(PrintDialogPreferencesOpenedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(PrintDialogPreviewOpenedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(PrintDialogSinglePreviewOpenedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(ProceedWithNewSelectionCommandInvokedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(RealEarDataChangedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(ReportEmailCreatedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(ReportPrintedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(ReportSavedToPdfEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(ReportsPreviewedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(ReprescribeSettingsOptionSelectedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(RevertNewSelectionCommandInvokedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(SelectFamilyCommandInvokedEvent).FullName, new Version(1, 1, 0, 0));
            yield return (typeof(SessionEndedEvent).FullName, new Version(1, 1, 0, 0));
            yield return (typeof(SessionInvalidEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(SessionStartedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(ShowTableOfFeaturesCommandInvokedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(SmartSpeakerModuleChangedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(StepChangedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(SubNavigationForcedToUnpinEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(TinnitusMute).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(TinnitusReadOnlyTriggeredEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(TinnitusSoundPlayedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(TitlePageTemplatesModifiedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(ToolChangedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(TransferSettingsAvailabilityInConflictResolutionEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(TransferSettingsBecameAvailableEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(UsageLoggingInitializedEvent).FullName, new Version(1, 1, 0, 0));
            yield return (typeof(WorkAreaEvent).FullName, new Version(1, 0, 0, 0));
            // The AutoFit and Verifit entries come after the alphabetical run above instead of
            // being sorted into it. Because the sequence yields entries in source order, their
            // position here decides where they appear when the list is enumerated.
            yield return (typeof(AutoFitLaunchedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(AutoFitProbeTubePlacementEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(AutoFitSetupChangedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(AutoFitStepChangedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(AutoFitToolRedirectEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(VerifitLaunchedEvent).FullName, new Version(1, 0, 0, 0));
            yield return (typeof(VerifitSetupChangedEvent).FullName, new Version(1, 0, 0, 0));
            // This is the last yield, so the iterator finishes after it and the caller's
            // enumeration ends. A new event class becomes part of the returned sequence only once
            // a line for it, with its matching version, is added to this method.
            yield return (typeof(VerifitStepChangedEvent).FullName, new Version(1, 0, 0, 0));
        }
    }
}
