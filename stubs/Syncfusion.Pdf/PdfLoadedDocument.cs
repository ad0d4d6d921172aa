// Stand-in for the paid Syncfusion PDF library (not served here): an existing PDF file opened for import through PDFsharp.
using System.IO;
using PdfSharp.Pdf.IO;

namespace Syncfusion.Pdf.Parsing
{
    public class PdfLoadedDocument : PdfDocumentBase
    {
        public PdfLoadedDocument(byte[] file)
        {
            Document = PdfReader.Open(new MemoryStream(file), PdfDocumentOpenMode.Import);
        }

        public PdfLoadedDocument(Stream file)
        {
            Document = PdfReader.Open(file, PdfDocumentOpenMode.Import);
        }

        public int PageCount => Document.PageCount;
    }
}
