/*
 * Holds generated PDF bytes, the bookmark path under which a merger files them, and a map from
 * bookmark titles to their keys.
 */
using System.Collections.Generic;
using System.Linq;
namespace Galmeria.Phoenix.CommonUI.Support.FileFormat
{
    public sealed class PdfGenerationResult
    {
        public PdfGenerationResult(
            byte[] pdfData,
            IEnumerable<string> bookmarkPath,
            Dictionary<string, string> bookmarkMapping)
        {
            PdfData = pdfData;
            // The path is copied into an array here, so a null bookmarkPath throws.
            PdfBookmarkPath = bookmarkPath.ToArray();
            BookmarkMapping = bookmarkMapping;
        }

        public byte[] PdfData { get; }

        public string[] PdfBookmarkPath { get; }

        public Dictionary<string,string> BookmarkMapping{ get; }
    }
}
