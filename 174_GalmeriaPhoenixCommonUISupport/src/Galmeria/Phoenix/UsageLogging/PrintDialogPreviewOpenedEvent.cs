using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging;

/// <summary>
///     Usage logging event, reporting that the clients report printing is opened, so the user can preview the report.
/// </summary>
[DataDictionary(
    Type = "Event",
    DataSensitivity = Sensitivity.DeviceSensitive,
    Service = "Godzilla",
    ValidFrom = "20.2")]
[AutoListedUsageLoggingEvent]
public class PrintDialogPreviewOpenedEvent : ReportEvent
{
    /// <inheritdoc />
    public PrintDialogPreviewOpenedEvent(string sessionId, UsageLoggerReportData[] reportData) :
        base(sessionId, reportData)
    {
    }

    /// <inheritdoc />
    [DataDictionary(Description = "Event version")]
    public override Version EventVersion
    {
        get { return new Version(1, 0, 0, 0); }
    }
}
