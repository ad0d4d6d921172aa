/*
 * Logs that a report was saved as a PDF. It uses the same session id, report data and view name
 * chain as the e-mail and print report events.
 */
namespace Galmeria.Phoenix.UsageLogging
{
    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.DataDictionary;

    [AutoListedUsageLoggingEvent]
    [DataDictionary(
        Description = "Upload usage counter data to Godzilla",
        Type = DataDictionaryValues.DataDictionaryClasses.Event,
        Service = DataDictionaryValues.Services.Godzilla,
        DataSensitivity = DataDictionaryValues.Sensitivity.LOW
        )]
    public sealed class ReportSavedToPdfEvent : ReportEventWithView
    {
        /// <summary>
        /// Nothing is stored here. The session id, report data and view name all go to
        /// ReportEventWithView in the same order as they are received.
        /// </summary>
        public ReportSavedToPdfEvent(string sessionId, UsageLoggerReportData[] reportData, string viewName)
            : base(sessionId, reportData, viewName)
        {
        }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override System.Version EventVersion => new System.Version(1, 0, 0, 0);
    }
}
