/*
 * Looks up info-sheet PDF file names and prints generated PDFs. PrintPdf shows a Windows Forms
 * print dialog and turns the user's paper size and orientation into PdfGenerationParameters. It
 * then asks the generation task for the PDF, loads the bytes into a Syncfusion PdfDocumentView,
 * and prints it with the dialog's printer settings.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Syncfusion.Windows.PdfViewer;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Composition;
using DialogResult = System.Windows.Forms.DialogResult;
using PageSettings = System.Drawing.Printing.PageSettings;
using PrintDocument = System.Drawing.Printing.PrintDocument;

namespace Galmeria.Phoenix.CommonUI.Support.FileFormat
{
    [Export(typeof(IPdfFileSupport), IsSingleton = true)]
    public sealed class PdfFileSupport : IPdfFileSupport
    {
        /// <summary>
        /// The resolver is created on the first lookup and reused for every lookup after that.
        /// </summary>
        private readonly Lazy<ExternalResourceFilePathResolver> infoSheetFileMap = new Lazy<ExternalResourceFilePathResolver>(() => new ExternalResourceFilePathResolver(@"Media/PDF/InfoSheetPdfMap.xml"));

        public string GetInfoSheetFileName(string fileId, CultureInfo cultureInfo = null)
        {
            // cultureInfo defaults to null and is passed to the resolver as is.
            return infoSheetFileMap.Value.GetFileName(fileId, cultureInfo);
        }

        public void PrintPdf(IPdfGenerationTask generationTask, PageOrientation defaultPageOrientation)
        {
            bool isLandscape = defaultPageOrientation == PageOrientation.Landscape;

            using (var printDialog = new PrintDialog())
            {
                printDialog.UseEXDialog = true;
                printDialog.AllowCurrentPage = true;
                printDialog.AllowPrintToFile = false;
                printDialog.AllowSelection = false;
                printDialog.AllowSomePages = true;
                // The requested orientation only preselects landscape in the dialog; the user's
                // final choice is what is used below.
                printDialog.PrinterSettings.DefaultPageSettings.Landscape = isLandscape;

                if (printDialog.ShowDialog() == DialogResult.OK)
                {
                    PageSettings pageSettings = printDialog.PrinterSettings.DefaultPageSettings;
                    var pageSize = pageSettings.PaperSize;
                    // The paper size is passed without swapping, with a separate orientation flag;
                    // generators such as ViewBasedPdfGenerator swap the dimensions themselves for
                    // landscape.
                    var pdfParameters = new PdfGenerationParameters
                    {
                        DefaultPageSize = new System.Windows.Size(pageSize.Width, pageSize.Height),
                        DefaultPageOrientation = pageSettings.Landscape ? PageOrientation.Landscape : PageOrientation.Portrait,
                    };
                    byte[] pdfData = generationTask.GeneratePdf(pdfParameters).PdfData;

                    var documentView = new PdfDocumentView();

                    // The stream stays open until printing returns, because it is disposed only
                    // after Print.
                    using (Stream stream = new MemoryStream(pdfData))
                    {
                        documentView.Load(stream);

                        // Pages print at their actual size and at 100 percent scale, with
                        // automatic rotation.
                        var pdfViewePrintSettings = new PdfViewerPrinterSettings
                        {
                            PageOrientation = PdfViewerPrintOrientation.AutoRotate,
                            PageSize = PdfViewerPrintSize.ActualSize,
                            ScalePercentage = 100f
                        };

                        documentView.PrinterSettings = pdfViewePrintSettings;
                        // Clamps the dialog's page range to the document; for example, a request
                        // for pages 2 to 10 of a 4-page PDF prints pages 2 to 4.
                        printDialog.PrinterSettings.FromPage = Math.Min(printDialog.PrinterSettings.FromPage, documentView.PageCount);
                        printDialog.PrinterSettings.ToPage = Math.Min(printDialog.PrinterSettings.ToPage, documentView.PageCount);
                        documentView.PrintToPage = printDialog.PrinterSettings.ToPage;

                        // The view's PrintingDocument is reached by reflection, whether public or
                        // not, and is given the dialog's full printer settings before Print is
                        // called.
                        var printingDocument = typeof(PdfDocumentView).GetProperty("PrintingDocument", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(documentView) as PrintDocument;
                        printingDocument.PrinterSettings = printDialog.PrinterSettings; //Do this, because Destination may have been changed to PDF printer
                        documentView.Print();
                    }
                }
            }
        }
    }
}
