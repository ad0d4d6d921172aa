using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
// No part holds this namespace: using Phoenix.Core;
using PrintDialog = System.Windows.Controls.PrintDialog;
using Size = System.Windows.Size;

namespace Galmeria.Phoenix.CommonUI.Reports;

/// <summary>
/// Interface over print preview.
/// </summary>
public interface IPrintSupport
{
    /// <summary>
    /// Show prewiev dialog based on given report requests list.
    /// </summary>
    /// <param name="reportRequests">IPV report requests.</param>
    void ShowPreviewDialog(IList<ReportRequest> reportRequests);

    /// <summary>
    /// Print the report without preview.
    /// </summary>
    /// <param name="reportRequests">List of IPV report requests to print.</param>
    void PrintWithoutPreview(IList<ReportRequest> reportRequests);

    /// <summary>
    /// Get printable area based on default printer setting.
    /// </summary>
    /// <returns>Printable area size.</returns>
    Size GetPrintableAreaSize();

    /// <summary>
    /// Paper size of the default printer, as System.Drawing.Printing reports it.
    /// </summary>
    PaperSize GetDefaultPaperSize();

    /// <summary>
    /// Page size as a WPF Size, for laying out report pages.
    /// </summary>
    Size GetDefaultPageSize();

    /// <summary>
    /// Adds the report pages to the given document and returns the elements created for them; the
    /// document is changed in place.
    /// </summary>
    IList<FrameworkElement> FillPrintDocument(IEnumerable<ReportRequest> reportRequests, FixedDocument document);

    /// <summary>
    /// Lets callers check that a report id has a view before requesting that report.
    /// </summary>
    bool ReportViewExists(string reportId);

    /// <summary>
    /// Builds an empty document from the print dialog, so its page size can follow the dialog
    /// settings.
    /// </summary>
    FixedDocument CreateEmptyDocument(PrintDialog printDialog);
}
