/*
 * Extends IUsageLoggingEventsFactory with methods that each build a UsageLoggingEventBase for one
 * action or state. These cover detect-connect commands and displays, print dialog previews, title
 * page template changes, feedback indicator state, classical feedback limit preferences, fitting
 * band selection, communication errors and forced unpinning of sub-navigation. IUsageLogger
 * declares methods with matching names and argument types for many of these.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.UsageLogging;

namespace Galmeria.Phoenix.GenieViews
{
    public interface IGenieUsageLoggingEventFactory : IUsageLoggingEventsFactory
    {
        UsageLoggingEventBase CreateDetectCommandInvokedEvent();

        UsageLoggingEventBase CreateShowTableOfFeaturesCommandInvokedEvent();

        UsageLoggingEventBase CreateProceedWithNewSelectionCommandInvokedEvent();

        UsageLoggingEventBase CreateRevertNewSelectionCommandInvokedEvent();

        /// <summary>
        /// Battery lifespans are passed as a sequence of integers, which may hold any number of
        /// entries.
        /// </summary>
        UsageLoggingEventBase CreateActivateBatteryCommandInvokedEvent(IEnumerable<int> lifespans);

        UsageLoggingEventBase CreatePrintDialogPreferencesOpenedEvent();

        UsageLoggingEventBase CreatePrintDialogSinglePreviewOpenedEvent(UsageLoggerReportData reportData);

        UsageLoggingEventBase CreatePrintDialogPreviewOpenedEvent(UsageLoggerReportData[] reportsData);

        UsageLoggingEventBase CreatePreferencesTitlePageTemplateDeletedEvent(string templateId);

        UsageLoggingEventBase CreatePreferencesNewTitlePageTemplateAddedEvent();

        UsageLoggingEventBase CreatePreferencesTitlePageTemplateModifiedEvent(string templateId);

        /// <summary>
        /// Takes a tool name plus a Sideable of nullable-bool logging states and a Sideable of
        /// instrument-presence flags.
        /// </summary>
        UsageLoggingEventBase CreateFeedbackIndicatorStateEvent(string toolName, Sideable<bool?> feedbackIndicatorLoggingStates,  Sideable<bool> hasInstrument);

        UsageLoggingEventBase CreatePrefClassicalFeedbackLimitsEvent(string preferenceName, string value);

        /// <summary>
        /// The bool and band count match the arguments of
        /// IUsageLogger.LogFittingBandsSelectionTool.
        /// </summary>
        UsageLoggingEventBase CreateFittingBandsSelectionToolEvent(bool entered, int bands);

        UsageLoggingEventBase CreateFittingBandsSelectionEvent(int bands);

        /// <summary>
        /// Same warning type as IUsageLogger uses.
        /// </summary>
        UsageLoggingEventBase CreateDetectConnectWarningsDisplayedEvent(IEnumerable<Galmeria.Phoenix.UsageLogging.DetectConnectWarning> warnings, string view);

        /// <summary>
        /// The selections on each side are passed as separate strings next to the instrument count
        /// and view name.
        /// </summary>
        UsageLoggingEventBase CreateDetectedInstrumentsDisplayedEvent(int instrumentsCount, string view, string leftSelected, string rightSelected);

        /// <summary>
        /// The side is nullable, so an error event can be created without a side.
        /// </summary>
        UsageLoggingEventBase CreateCommunicationErrorEvent(string programmingDevice, CommunicationErrorInfo communicationErrorInfo, StrictSide? side);

        UsageLoggingEventBase CreateSubNavigationForcedToUnpinEvent();
    }
}
