// Stand-in for the paid Syncfusion PDF library (not served here): a new PDF document over PDFsharp's document.
using System;
using System.IO;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;

namespace Syncfusion.Pdf
{
    public abstract class PdfDocumentBase : IDisposable
    {
        internal PdfSharp.Pdf.PdfDocument Document { get; set; }

        public void Dispose()
        {
            Document?.Dispose();
        }
    }

    public class PdfDocument : PdfDocumentBase
    {
        public PdfDocument()
        {
            Document = new PdfSharp.Pdf.PdfDocument();
            Pages = new PdfDocumentPageCollection(Document);
            Bookmarks = new PdfBookmarkBase(Document.Outlines);
        }

        public PdfDocumentPageCollection Pages { get; }

        public PdfBookmarkBase Bookmarks { get; }

        /// <summary>Appends every page of the loaded document at the end of this one.</summary>
        public void Append(PdfLoadedDocument document)
        {
            foreach (PdfSharp.Pdf.PdfPage page in document.Document.Pages)
            {
                Document.AddPage(page);
            }
        }

        /// <summary>Writes the document to the stream; the stream stays open. A document without pages gets one empty page
        /// (a PDF file holds at least one).</summary>
        public void Save(Stream stream)
        {
            if (Document.PageCount == 0)
            {
                Document.AddPage();
            }

            Document.Save(stream, false);
        }
    }
}
