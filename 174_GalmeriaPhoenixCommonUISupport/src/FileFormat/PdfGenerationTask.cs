/*
 * Report task that hands availability checks and PDF rendering to its IPdfGenerator, passing along
 * its locale and parameter. It tags each result with a two-level bookmark path.
 */
using System.Drawing.Printing;
using System.Windows;
// using Syncfusion.Pdf;
// using Syncfusion.Pdf.Parsing;
using Galmeria.Phoenix.CommonUI.Support.Mapi;
// using Galmeria.Phoenix.Core;
// using Syncfusion.Pdf.Interactive;

namespace Galmeria.Phoenix.CommonUI.Support.FileFormat
{
    public class PdfGenerationTask : IPdfGenerationTask
    {
        public string ReportId { get; }

        public string BookmarkKey
        {
            set;
            get;
        }

        public string BookmarkHeaderKey
        {
            set;
            get;
        }

        public object Parameter
        {
            get;
            set;
        }

        public string Locale
        {
            get;
            set;
        }

        public IPdfGenerator Generator { get; }

        public virtual bool IsAvailable()
        {
            return Generator.IsAvailable(Locale);
        }

        public virtual bool IsVisible()
        {
            // Always visible in this class; derived classes can override this method and
            // IsAvailable.
            return true;
        }

        public PdfGenerationResult GeneratePdf(PdfGenerationParameters parameters = null)
        {
            // The path is the header key followed by the bookmark key, which ReportMergingTask
            // reads as First and Last; no title mapping is supplied, so the mapping is null.
            return new PdfGenerationResult(Generator.GeneratePdf(Locale, Parameter,parameters), new[] { BookmarkHeaderKey, BookmarkKey }, null);
        }

        public PdfGenerationTask(IPdfGenerator generator, string reportId)
        {
            Generator = generator;
            ReportId = reportId;
        }
    }
}
