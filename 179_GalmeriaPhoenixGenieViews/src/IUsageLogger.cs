/*
 * Extends IUsageLoggingCommon with result-less methods that record user actions: session end,
 * dialogs opened, and print previews with report output as PDF, email or print. Further methods
 * cover settings transfer before and after, title page template edits, detect-connect commands and
 * displays, and feedback manager and limit events. Others record fitting band selection, real ear
 * data changes, represcription choices, feedback indicator state, communication errors and forced
 * sub-navigation unpinning.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.UsageLogging.Events;

namespace Galmeria.Phoenix.GenieViews
{
    public interface IUsageLogger : IUsageLoggingCommon
    {
        void LogSessionEnded();

        /// <summary>
        /// sourceViewName is optional and defaults to null.
        /// </summary>
        void DialogOpened(string dialogViewName, string sourceViewName = null);

        void PrintDialogPreferencesOpened();

        void PrintDialogSinglePreviewOpened(UsageLoggerReportData reportData);

        void PrintDialogPreviewOpened(UsageLoggerReportData[] reportsData);

        /// <summary>
        /// Each report output method takes the report data array together with a view name.
        /// </summary>
        void ReportSavedToPdf(UsageLoggerReportData[] reportsData, string viewName);

        void ReportEmailCreated(UsageLoggerReportData[] reportsData, string viewName);

        void ReportPrinted(UsageLoggerReportData[] reportsData, string viewName);

        void BeforeTransferActionInvoked(string sourceSessionId, string targetSessionId);

        void AfterTransferActionInvoked(string sourceSessionId, string targetSessionId);

        void PreferencesTitlePageTemplateDeleted(string templateId);

        void PreferencesTitlePageTemplateAddNewAction();

        void PrintDialogTitlePageTemplateAddNewAction();

        void PreferencesTitlePageTemplateModifyAction(string templateId);

        void LogCommandDetectInvoked();

        void LogCommandShowTableOfFeaturesInvoked();

        void LogCommandProceedWithNewSelectionInvoked();

        void LogCommandRevertNewSelectionInvoked();

        /// <summary>
        /// Full type names replace usings here; the global:: prefix below makes the Galmeria
        /// namespace resolve from the root.
        /// </summary>
        void LogCommandActivateBatteryInvoked(System.Collections.Generic.IEnumerable<int> lifespans);

        void LeaveFeedbackManagerTool(StrictSide[] sides);

        void FeedbackMeasurementLimitAccepted(StrictSide[] sides, string eventScope);

        void LogFittingBandsSelectionTool(bool entered, int bands);

        void LogFittingBandsSelection(int bands);

        void RealEarDataChanged(string leftInput, string rightInput, string source);

        void LogReprescribeSettingsSelectedOption(ReprescribeSettingsSelectedOption selectedOption);

        void DetectConnectWarningsDisplayed(System.Collections.Generic.IEnumerable<global::Galmeria.Phoenix.UsageLogging.DetectConnectWarning> warnings, string view);

        void DetectedInstrumentsDisplayed(int instrumentsCount, string view, string leftSelected, string rightSelected);

        void LogFeedbackIndicatorState(string organizerStep, string task);

        /// <summary>
        /// This takes CommunicationErrorData nested in CommunicationError, whereas the factory's
        /// CreateCommunicationErrorEvent takes a CommunicationErrorInfo and a side.
        /// </summary>
        void LogCommunicationError(string programmingDevice, CommunicationError.CommunicationErrorData communicationErrorData);

        void SubNavigationForcedToUnpin();
    }
}
