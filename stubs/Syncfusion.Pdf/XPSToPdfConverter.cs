// Stand-in for the paid Syncfusion XPS-to-PDF converter (not served here): one PDF page of the same size per fixed page of the
// XPS package, in the package's order; the pages' drawn content (glyphs, paths, images) is not carried over.
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using PdfSharp.Drawing;
using Syncfusion.Pdf;

namespace Syncfusion.XPS
{
    public class XPSToPdfConverter
    {
        public PdfDocument Convert(Stream xpsStream)
        {
            var result = new PdfDocument();
            using (var package = new ZipArchive(xpsStream, ZipArchiveMode.Read, true))
            {
                var pages = package.Entries
                    .Where(e => e.FullName.EndsWith(".fpage", StringComparison.OrdinalIgnoreCase))
                    .OrderBy(e => Path.GetDirectoryName(e.FullName), StringComparer.Ordinal)
                    .ThenBy(e => int.TryParse(Path.GetFileNameWithoutExtension(e.Name), out int n) ? n : int.MaxValue)
                    .ThenBy(e => e.FullName, StringComparer.Ordinal);

                foreach (ZipArchiveEntry entry in pages)
                {
                    XElement fixedPage;
                    using (Stream pageStream = entry.Open())
                    {
                        fixedPage = XDocument.Load(pageStream).Root;
                    }

                    // XPS measures in 1/96 inch, PDF in points (1/72 inch).
                    var page = result.Document.AddPage();
                    page.Width = XUnit.FromPoint(ReadLength(fixedPage, "Width") * 72 / 96);
                    page.Height = XUnit.FromPoint(ReadLength(fixedPage, "Height") * 72 / 96);
                }
            }

            return result;
        }

        private static double ReadLength(XElement fixedPage, string name)
        {
            return double.Parse((string)fixedPage.Attribute(name), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
