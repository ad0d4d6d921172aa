/*
 * Logs that a report was printed from a given view. The report data and the view name are kept by
 * ReportEventWithView and ReportEvent. This class adds only the version.
 */
namespace Galmeria.Phoenix.UsageLogging
{
    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.DataDictionary;

    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = DataDictionaryValues.DataDictionaryClasses.Event, Service = DataDictionaryValues.Services.Godzilla, DataSensitivity = DataDictionaryValues.Sensitivity.LOW, Comment = "No input given to developers")]
    public sealed class ReportPrintedEvent : ReportEventWithView
    {
        /// <summary>
        /// The arguments pass up unchanged. The array stays shared with the caller, because
        /// ReportEvent keeps the reference rather than a copy.
        /// </summary>
        public ReportPrintedEvent(string sessionId, UsageLoggerReportData[] reportData, string viewName)
            : base(sessionId, reportData, viewName)
        {
        }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override System.Version EventVersion => new System.Version(1, 0, 0, 0);
    }
}
