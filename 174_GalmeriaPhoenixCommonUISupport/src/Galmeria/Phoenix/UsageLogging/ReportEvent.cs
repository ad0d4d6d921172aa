/*
 * Abstract base that adds the report data array to the session id of UsageLoggingSessionEventBase.
 * It does not override EventVersion; each concrete report event here supplies one.
 */
namespace Galmeria.Phoenix.UsageLogging
{
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.DataDictionary;

    [DataDictionary(Type = DataDictionaryValues.DataDictionaryClasses.Event, Service = DataDictionaryValues.Services.Godzilla, DataSensitivity = DataDictionaryValues.Sensitivity.LOW)]
    public abstract class ReportEvent : UsageLoggingSessionEventBase
    {
        protected ReportEvent(string sessionId, UsageLoggerReportData[] reportData)
            : base(sessionId)
        {
            // The array reference is stored as passed, not copied, so later changes to its
            // elements show through ReportData.
            ReportData = reportData;
        }

        [DataDictionary(ValidFrom = "20.2")]
        public UsageLoggerReportData[] ReportData { get; }
    }
}
