// Stand-in for the paid Syncfusion PDF library (not served here): bookmarks (PDF outlines) over PDFsharp's outlines.
using PdfSharp.Pdf;

namespace Syncfusion.Pdf.Interactive
{
    public class PdfBookmarkBase
    {
        private readonly PdfOutlineCollection outlines;

        internal PdfBookmarkBase(PdfOutlineCollection outlines)
        {
            this.outlines = outlines;
        }

        public int Count => outlines.Count;

        /// <summary>Adds a bookmark with the title at the end of this level; its destination is set afterwards.</summary>
        public PdfBookmark Add(string title)
        {
            var outline = new PdfOutline { Title = title };
            outlines.Add(outline);
            return new PdfBookmark(outline);
        }
    }

    public class PdfBookmark : PdfBookmarkBase
    {
        private readonly PdfOutline outline;
        private PdfDestination destination;

        internal PdfBookmark(PdfOutline outline)
            : base(outline.Outlines)
        {
            this.outline = outline;
        }

        public string Title
        {
            get => outline.Title;
            set => outline.Title = value;
        }

        public PdfDestination Destination
        {
            get => destination;
            set
            {
                destination = value;
                outline.DestinationPage = value?.Page.Page;
            }
        }
    }

    public class PdfDestination
    {
        public PdfDestination(PdfPageBase page)
        {
            Page = page;
        }

        public PdfPageBase Page { get; }
    }
}
