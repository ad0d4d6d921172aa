// Stand-in for the paid Syncfusion WPF PDF viewer (not served here): loads a PDF (page count through the Syncfusion.Pdf stand-in)
// and prints its pages through a System.Drawing print document; without a served renderer the sheets stay blank.
using System;
using System.Drawing.Printing;
using System.IO;
using Syncfusion.Pdf.Parsing;

namespace Syncfusion.Windows.PdfViewer
{
    public enum PdfViewerPrintOrientation
    {
        AutoRotate,
        Portrait,
        Landscape
    }

    public enum PdfViewerPrintSize
    {
        ActualSize,
        Fit
    }

    public class PdfViewerPrinterSettings
    {
        public PdfViewerPrintOrientation PageOrientation { get; set; }

        public PdfViewerPrintSize PageSize { get; set; }

        public float ScalePercentage { get; set; } = 100f;
    }

    public class PdfDocumentView
    {
        private int nextPage;

        public PdfDocumentView()
        {
            PrintingDocument = new PrintDocument();
            PrintingDocument.BeginPrint += (sender, e) => nextPage = FirstPageToPrint();
            PrintingDocument.PrintPage += OnPrintPage;
        }

        public int PageCount { get; private set; }

        public int PrintToPage { get; set; }

        public PdfViewerPrinterSettings PrinterSettings { get; set; } = new PdfViewerPrinterSettings();

        // The print document the pages go to (not public, as in the library: callers reach it by reflection).
        private PrintDocument PrintingDocument { get; }

        public void Load(Stream stream)
        {
            using (var document = new PdfLoadedDocument(stream))
            {
                PageCount = document.PageCount;
            }

            PrintToPage = PageCount;
        }

        public void Print()
        {
            if (PageCount > 0)
            {
                PrintingDocument.Print();
            }
        }

        private int FirstPageToPrint()
        {
            PrinterSettings settings = PrintingDocument.PrinterSettings;
            return settings.PrintRange == PrintRange.SomePages ? Math.Max(settings.FromPage, 1) : 1;
        }

        private void OnPrintPage(object sender, PrintPageEventArgs e)
        {
            int lastPage = PrintToPage > 0 ? Math.Min(PrintToPage, PageCount) : PageCount;
            nextPage++;
            e.HasMorePages = nextPage <= lastPage;
        }
    }
}
