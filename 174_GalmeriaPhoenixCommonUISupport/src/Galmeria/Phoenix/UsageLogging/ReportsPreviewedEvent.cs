/*
 * Records a report preview as a sealed usage logging event, passing the session id and report data
 * unchanged to the ReportEvent base. Its attributes mark it as a device-sensitive Godzilla event.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging;

/// <summary>
///     Usage logging event for reporting that a report was previewed.
/// </summary>
[DataDictionary(
    Description = "Upload usage counter data to Godzilla",
    Type = "Event",
    Service = "Godzilla",
    DataSensitivity = Sensitivity.DeviceSensitive)]
[AutoListedUsageLoggingEvent]
public sealed class ReportsPreviewedEvent : ReportEvent
{
    /// <inheritdoc />
    public ReportsPreviewedEvent(string sessionId, UsageLoggerReportData[] reportData) :
        base(sessionId, reportData)
    {
    }

    /// <inheritdoc />
    [DataDictionary(
        ValidFrom = "20.2",
        Description = "Event version")]
    public override Version EventVersion
    {
        get { return new Version(1, 0, 0, 0); }
    }
}
