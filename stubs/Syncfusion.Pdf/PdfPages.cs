// Stand-in for the paid Syncfusion PDF library (not served here): the pages of a document over PDFsharp's pages.
namespace Syncfusion.Pdf
{
    public class PdfPageBase
    {
        internal PdfPageBase(PdfSharp.Pdf.PdfPage page)
        {
            Page = page;
        }

        internal PdfSharp.Pdf.PdfPage Page { get; }
    }

    public class PdfDocumentPageCollection
    {
        private readonly PdfSharp.Pdf.PdfDocument document;

        internal PdfDocumentPageCollection(PdfSharp.Pdf.PdfDocument document)
        {
            this.document = document;
        }

        public int Count => document.PageCount;

        public PdfPageBase this[int index] => new PdfPageBase(document.Pages[index]);
    }
}
