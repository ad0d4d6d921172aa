/*
 * Renders a report view into a PDF. The page size comes from the parameters, else from the
 * injected PaperSize when its kind is a supported A4 or Letter variant, else A4. Sizes below
 * SizeMinimum fall back to A4, and landscape swaps the dimensions. The view named viewId plus
 * "View" then fills a FixedDocument through IPrintSupport, and FileFormatUtilities converts that
 * document to bytes.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Reports;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.FileFormat
{
    public class ViewBasedPdfGenerator : IPdfGenerator
    {
        private readonly Lazy<IUiResourceManager> uiResourceManager;
        private readonly Lazy<IPrintSupport> printSupport;
        /// <summary>
        /// Supplied lazily; its value may be null, which GeneratePrintDocument treats like an
        /// unsupported kind.
        /// </summary>
        private readonly Lazy<PaperSize> paperSize;
        private readonly string viewName;

        public ViewBasedPdfGenerator(string viewId, Lazy<IUiResourceManager> uiResourceManager,
                                     Lazy<IPrintSupport> printSupport, Lazy<PaperSize> paperSize)
        {
            this.uiResourceManager = uiResourceManager;
            this.printSupport = printSupport;
            viewName = string.Format(CultureInfo.InvariantCulture, "{0}View", viewId);
            this.paperSize = paperSize;
        }

        /// <summary>
        /// Used when no parameters are passed: portrait with Size.Empty, so the page size comes
        /// from paperSize.
        /// </summary>
        private static readonly PdfGenerationParameters DefaultGenerationParameters = new PdfGenerationParameters
        {
            DefaultPageOrientation = PageOrientation.Portrait,
            DefaultPageSize = Size.Empty
        };

        /// <summary>
        /// Only these kinds are taken from the injected PaperSize; any other kind, such as Legal,
        /// falls back to A4.
        /// </summary>
        private static readonly IReadOnlyCollection<PaperKind> SupportedPaperKinds = new List<PaperKind>
        {
            PaperKind.A4,
            PaperKind.A4Extra,
            PaperKind.A4Plus,
            PaperKind.A4Small,
            PaperKind.A4Transverse,
            PaperKind.Letter,
            PaperKind.LetterExtra,
            PaperKind.LetterExtraTransverse,
            PaperKind.LetterPlus,
            PaperKind.LetterSmall,
            PaperKind.LetterTransverse
        };

        private static readonly Size SizeA4 = new Size(827, 1169);
        private static readonly Size SizeMinimum = new Size(827, 1100);

        public byte[] GeneratePdf(string reportLocale, object reportParameter, PdfGenerationParameters parameters)
        {
            try
            {
                // Errors from building or converting the document are logged and then rethrown.
                return FileFormatUtilities.FixedDocumentToPdf(GeneratePrintDocument(reportLocale, reportParameter, parameters));
            }
            catch (Exception e)
            {
                this.Logger().Error(e.Message, e);
                throw;
            }
        }

        public bool IsAvailable(string reportLocale)
        {
            // Depends only on whether the view exists; reportLocale is not consulted.
            return printSupport.Value.ReportViewExists(viewName);
        }

        private FixedDocument GeneratePrintDocument(string reportLocale, object reportParameter, PdfGenerationParameters parameters)
        {
            parameters = parameters ?? DefaultGenerationParameters;

            Size pageSize = parameters.DefaultPageSize;

            if (pageSize.IsEmpty)
            {
                if (paperSize.Value != null && SupportedPaperKinds.Contains(paperSize.Value.Kind))
                {
                    pageSize = new Size(paperSize.Value.Width, paperSize.Value.Height);
                }
                else
                {
                    pageSize = SizeA4;
                }
            }

            // Example: an injected Letter size of 850 x 1100 passes both checks, while a caller's
            // 800 x 1200 falls back to 827 x 1169.
            if (pageSize.Width < SizeMinimum.Width || pageSize.Height < SizeMinimum.Height)
            {
                pageSize = SizeA4;
            }

            if (parameters.DefaultPageOrientation == PageOrientation.Landscape)
            {
                pageSize = new Size(pageSize.Height, pageSize.Width);
            }

            var document = new FixedDocument();
            document.DocumentPaginator.PageSize = pageSize;

            // A locale equal to the current UI locale is sent as null, so the request names a
            // locale only when it differs from the current one.
            if (reportLocale == uiResourceManager.Value.CurrentLocale.Id)
            {
                reportLocale = null;
            }

            printSupport.Value.FillPrintDocument(
                new[]
                {
                    new ReportRequest
                    {
                        ReportId = viewName,
                        ReportLocale = reportLocale,
                        ReportParameter = reportParameter
                    }
                },
                document);

            return document;
        }
    }
}
