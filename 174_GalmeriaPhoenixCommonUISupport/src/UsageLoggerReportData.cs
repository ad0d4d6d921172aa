/*
 * Report id and language recorded for each generated report in usage logging; ToString renders
 * them as "[id, language]".
 */
namespace Galmeria.Phoenix.CommonUI.Support;

using System;
using Core;
using DataDictionary;

[DataDictionary(Type = "Data", DataSensitivity = Sensitivity.NotSensitive, Service = "Godzilla")]
public class UsageLoggerReportData
{
    [DataDictionary(ValidFrom = "20.2")]
    public string ReportId { get; }

    [DataDictionary(ValidFrom = "20.2")]
    public string ReportLanguage { get; }

    public UsageLoggerReportData(string reportId, string reportLanguage, Lazy<IUiResourceManager> uiResourceManager)
    {
        this.ReportId = reportId;
        // A null language falls back to the current UI locale id, and only then is the lazy
        // resource manager resolved.
        this.ReportLanguage = reportLanguage ?? uiResourceManager.Value.CurrentLocale.Id;
    }

    public override string ToString()
    {
        return FormattableString.Invariant($"[{this.ReportId}, {this.ReportLanguage}]");
    }
}
