/*
 * Turns a PDF generation task into usage log records. A merging task yields the records of all its
 * source documents, a title page task yields one record keyed by report id and template name, any
 * other PdfGenerationTask yields one record by report id, and any other task yields none.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

using System;
using System.Linq;
using Core;
using FileFormat;

public static class ReportUsageLoggingExtensions
{
    public static UsageLoggerReportData[] LogReportGeneration(this IPdfGenerationTask task, Lazy<IUiResourceManager> uiResourceManager)
    {
        // The title page case has to stay ahead of the general PdfGenerationTask case, which would
        // otherwise catch title pages too.
        switch (task)
        {
            case ReportMergingTask mergingTask:
                // Recursion flattens merges nested inside merges into one array.
                return mergingTask.SourceDocs.SelectMany(t => t.LogReportGeneration(uiResourceManager)).ToArray();

            case PdfGenerationTask pdfGenerationTask when pdfGenerationTask.Parameter is TitlePageParameters:
                return new[] { LogTitlePage(pdfGenerationTask, uiResourceManager) };

            case PdfGenerationTask pdfGenerationTask:
                return new[] { LogSingleReport(pdfGenerationTask, uiResourceManager) };
        }

        return Array.Empty<UsageLoggerReportData>();
    }

    private static UsageLoggerReportData LogSingleReport(
        PdfGenerationTask signleGenerationTask,
        Lazy<IUiResourceManager> uiResourceManager)
    {
        return new UsageLoggerReportData(signleGenerationTask.ReportId, signleGenerationTask.Locale, uiResourceManager);
    }

    private static UsageLoggerReportData LogTitlePage(
        PdfGenerationTask titlePageGenerationTask,
        Lazy<IUiResourceManager> uiResourceManager)
    {
        // Example: report id "TP" with template "Classic" is logged as "TP#Classic"; without a
        // template it is logged as "TP#NullTemplate".
        var template = (titlePageGenerationTask.Parameter as TitlePageParameters)?.Template?.TemplateName ?? "NullTemplate";
        return new UsageLoggerReportData(FormattableString.Invariant($"{titlePageGenerationTask.ReportId}#{template}"), titlePageGenerationTask.Locale, uiResourceManager);
    }
}
