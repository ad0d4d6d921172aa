/*
 * Abstract layer over ReportEvent that adds the name of the view the report came from. The e-mail,
 * print and PDF report events share this constructor chain.
 */
namespace Galmeria.Phoenix.UsageLogging
{
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.DataDictionary;

    [DataDictionary(Type = DataDictionaryValues.DataDictionaryClasses.Event, Service = DataDictionaryValues.Services.Godzilla, DataSensitivity = DataDictionaryValues.Sensitivity.LOW)]
    public abstract class ReportEventWithView : ReportEvent
    {
        protected ReportEventWithView(string sessionId, UsageLoggerReportData[] reportData, string viewName)
            : base(sessionId, reportData)
        {
            // The view name is stored without any check, after the base has already kept the
            // session id and the report data.
            ViewName = viewName;
        }

        [DataDictionary(ValidFrom = "20.2", Comment = "Name of UI tool")]
        public string ViewName { get; }
    }
}
