/*
 * Logs that a report was put into an e-mail. The report data array and the view name pass through
 * ReportEventWithView and ReportEvent, and the session id ends up in UsageLoggingSessionEventBase.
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
        DataSensitivity = DataDictionaryValues.Sensitivity.LOW,
        ValidFrom = "20.2"
        )]
    public sealed class ReportEmailCreatedEvent : ReportEventWithView
    {
        public ReportEmailCreatedEvent(string sessionId, UsageLoggerReportData[] reportData, string viewName)
            : base(sessionId, reportData, viewName)
        {
        }

        [DataDictionary(Description = "Event version")]
        public override System.Version EventVersion => new System.Version(1, 0, 0, 0);
    }
}
