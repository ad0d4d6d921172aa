/*
 * Merges the PDFs of several generation tasks into one Syncfusion document with a two-level
 * bookmark tree. Each source is generated with the same parameters and appended in order, and
 * sources that return no data are skipped. The bookmark header and key come from each result's
 * path. A map from each displayed bookmark title to its original key is returned alongside the
 * merged bytes.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Parsing;
using Galmeria.Phoenix.CommonUI.Support.Mapi;
// using Galmeria.Phoenix.Core;
using Syncfusion.Pdf.Interactive;

namespace Galmeria.Phoenix.CommonUI.Support.FileFormat
{
    public sealed class ReportMergingTask : IPdfGenerationTask
    {
        private IList<IPdfGenerationTask> sourceDocs = new List<IPdfGenerationTask>();

        public IEnumerable<IPdfGenerationTask> SourceDocs
        {
            get { return sourceDocs; }
            // Assigning null gives an empty list; any other sequence is copied into a new list.
            set { sourceDocs = value?.ToList() ?? new List<IPdfGenerationTask>(); }
        }

        public PdfGenerationResult GeneratePdf(PdfGenerationParameters parameters = null)
        {
            var stream = new MemoryStream();
            var tempObjects = new List<IDisposable>();
            var bookmarkMapping = new Dictionary<string, string>();

            try
            {
                using (var mergedDocument = new PdfDocument())
                {
                    PdfBookmark bookmarkBase = null;
                    string currentBookmarkKey = null;
                    string currentHeaderKey = null;

                    foreach (IPdfGenerationTask sourceDoc in SourceDocs)
                    {
                        // Taken before appending, so it is the index of the source's first page;
                        // for example, it is 3 when the merged document already has pages 0 to 2.
                        int currentPage = mergedDocument.Pages.Count;
                        PdfGenerationResult generationResult = sourceDoc.GeneratePdf(parameters);

                        //There is no PDF, which means, that there was a problem during generation
                        //and there is nothing to append
                        if (generationResult.PdfData == null)
                        {
                            continue;
                        }

                        var document = new PdfLoadedDocument(generationResult.PdfData);

                        // Loaded sources stay open until the finally block disposes them, which
                        // happens after the merged document has been saved.
                        tempObjects.Add(document);

                        mergedDocument.Append(document);

                        //Add custom bookmarks
                        if (generationResult.PdfBookmarkPath?.Length > 0)
                        {
                            string newBookmarkHeaderKey = generationResult.PdfBookmarkPath.First();
                            string newBookmarkKey = generationResult.PdfBookmarkPath.Last();

                            // A new top-level bookmark starts only when the header changes between
                            // consecutive sources. For example, paths [H1, A], [H1, B], [H2, C]
                            // give H1 with children A and B, then H2 with child C.
                            if (currentHeaderKey != newBookmarkHeaderKey)
                            {
                                string bookmarkkey = CorrectBookmarkStringForExternalApplications(newBookmarkHeaderKey.GetString());
                                bookmarkBase = mergedDocument.Bookmarks.Add(bookmarkkey);
                                bookmarkBase.Destination = new PdfDestination(mergedDocument.Pages[currentPage]);
                                currentHeaderKey = newBookmarkHeaderKey;
                            }

                            // A child is added only under an existing header, and only when its
                            // key differs from the previous source's key.
                            if (currentBookmarkKey != newBookmarkKey && bookmarkBase != null)
                            {
                                var bookmarkKey = CorrectBookmarkStringForExternalApplications(newBookmarkKey.GetString());
                                var bookmark = bookmarkBase.Add(bookmarkKey);
                                bookmark.Destination = new PdfDestination(mergedDocument.Pages[currentPage]);
                                // Two children with the same corrected title make Dictionary.Add
                                // throw; that exception is logged and rethrown below.
                                bookmarkMapping.Add(bookmark.Title, newBookmarkKey);
                            }

                            currentBookmarkKey = newBookmarkKey;
                        }
                    }

                    mergedDocument.Save(stream);
                }

                // The merged result carries an empty bookmark path of its own.
                return new PdfGenerationResult(stream.ToArray(), Array.Empty<string>(), bookmarkMapping);
            }
            catch (Exception e)
            {
                stream.Dispose();
                this.Logger().Error("Couldn't merge PDF documents", e);
                throw;
            }
            finally
            {
                tempObjects.ForEach(d => d.Dispose());
            }
        }

        public bool IsAvailable()
        {
            // An empty source list counts as unavailable; otherwise every source must be
            // available.
            if (SourceDocs.Any())
            {
                return SourceDocs.All(t => t.IsAvailable());
            }
            else
            {
                return false;
            }
        }

        private string CorrectBookmarkStringForExternalApplications(string bookmark)
        {
            // Turns markup into plain characters; for example, "Name[sup]TM[/sup] [i]x[/i]"
            // becomes "Name™ x".
            return bookmark.Replace("[sup]TM[/sup]", "™").Replace("[i]", string.Empty).Replace("[/i]", string.Empty).Replace("[sup]®[/sup]", "®");
        }
    }
}
