/*
 * Produces PDF bytes for a report request and then emails or saves them. GetPdfData first looks
 * for an existing file, taken from a PrintoutFilePath in the request or from the injected path
 * provider, and returns that file's contents. With no file, it renders the report's view into a
 * FixedDocument through IPrintSupport and converts it with FileFormatUtilities. The page size
 * comes from the caller's parameters, else from the default printer, and is forced to A4 when
 * missing or too small. EmailPdf and SavePdf both take bytes that were already generated, and both
 * build their resource keys from ResourcePrefix.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using Microsoft.Win32;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Reports;
using Galmeria.Phoenix.CommonUI.Support.Mapi;
// using Galmeria.Phoenix.Core;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.FileFormat
{
    [Export(typeof(IPdfFileLogic), IsSingleton = false)]
    public class PdfFileLogic : IPdfFileLogic, ILoggable
    {
        private readonly IPrintoutFilePathProvider filePathProvider;
        private readonly Lazy<IPrintSupport> printSupport;
        private readonly Lazy<IPhoenixStringResolver> phoenixStringResolver;
        private readonly IShowDialogService showDialogService;
        private readonly Lazy<ILogging<PdfFileLogic>> logging;
        private readonly Lazy<IDisplayDateTimeProvider> displayDateTimeProvider;

        /// <summary>
        /// Null when no logging instance was supplied, since that constructor parameter is
        /// optional.
        /// </summary>
        public ILogging Logging => logging?.Value;

        private readonly Size SizeA4 = new Size(827, 1169);
        /// <summary>
        /// GetPdfData replaces any page size that is narrower or shorter than this with SizeA4.
        /// </summary>
        private readonly Size MinimumSize = new Size(827, 1100);

        [ImportingConstructor]
        public PdfFileLogic(
            string resourcePrefix,
            IPrintoutFilePathProvider filePathProvider,
            Lazy<IPrintSupport> printSupport,
            Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
            Lazy<IPhoenixStringResolver> phoenixStringResolver,
            IShowDialogService showDialogService,
            [Instance(IsOptional = true)] Lazy<ILogging<PdfFileLogic>> logging = null)
        {
            // A null, empty or whitespace-only prefix is rejected, because every resource key
            // built by GetKeyUsingPrefix starts with it.
            if (string.IsNullOrWhiteSpace(resourcePrefix))
            {
                throw new ArgumentNullException(nameof(resourcePrefix));
            }

            ResourcePrefix = resourcePrefix;
            this.filePathProvider = filePathProvider;
            this.printSupport = printSupport;
            this.phoenixStringResolver = phoenixStringResolver;
            this.showDialogService = showDialogService;
            this.logging = logging;
            this.displayDateTimeProvider = displayDateTimeProvider;
        }

        /// <summary>
        /// Factory delegate that takes only the prefix and the path provider, which are the first
        /// two constructor parameters; the other constructor parameters are not in its signature.
        /// </summary>
        [ImportingFactory]
        public delegate IPdfFileLogic Factory(string resourcePrefix, IPrintoutFilePathProvider filePathProvider);

        public string ResourcePrefix
        {
            get;
        }

        /***  Return PDF as an array of bytes. ***/
        public byte[] GetPdfData(ReportRequest request, PdfGenerationParameters defaultGenerationParameters = null)
        {
            byte[] pdfData;

            // A PrintoutFilePath parameter wins. If the parameter is another type or its FilePath
            // is null, the provider is asked; a null provider also yields null, and a null path
            // leads to rendering.
            string file = (request.ReportParameter as PrintoutFilePath)?.FilePath ??
                          filePathProvider?.GetPrintoutFilePath(request.ReportId, request.ReportLocale);
            
            if (file == null)
            {
                // Missing parameters mean portrait with Size.Empty, so the printer's default size
                // is used.
                defaultGenerationParameters = defaultGenerationParameters ?? GetDefaultGenerationParameters();
                Size paperSize = defaultGenerationParameters.DefaultPageSize;

                try
                {
                    if (paperSize.IsEmpty)
                    {
                        try
                        {
                            paperSize = printSupport.Value.GetDefaultPageSize();

                            // A printer that reports a zero dimension gives no usable page, so A4
                            // is used, just as when the query throws.
                            if ((paperSize.Height == 0) || (paperSize.Width == 0))
                            {
                                this.Log().Warn($"Default printer properties are: page width={paperSize.Width}, page height={paperSize.Height}. Assigning A4 page size.");
                                paperSize = SizeA4;
                            }
                        }
                        catch (Exception ex)
                        {
                            this.Log().Error("Exception occurred around getting default printer page size: " + ex.Message + ". Assigning A4 page size.", ex);
                            paperSize = SizeA4;
                        }
                    }
                    // Example: a printer size of 850 x 1100 passes both checks and is kept, while
                    // 800 x 1200 fails the width check and becomes 827 x 1169.
                    if (paperSize.Width < MinimumSize.Width || paperSize.Height < MinimumSize.Height)
                    {
                        paperSize = SizeA4;
                    }
                    if (defaultGenerationParameters.DefaultPageOrientation == PageOrientation.Landscape)
                    {
                        // Landscape swaps the dimensions, so 827 x 1169 becomes 1169 x 827.
                        paperSize = new Size(paperSize.Height, paperSize.Width);
                    }

                    // The view is addressed as the report id plus "View", so "Summary" becomes
                    // "SummaryView"; the locale and parameter are passed on unchanged.
                    string viewId = string.Format(CultureInfo.InvariantCulture, "{0}View", request.ReportId);
                    FixedDocument doc = new FixedDocument();
                    doc.DocumentPaginator.PageSize = paperSize;
                    this.printSupport.Value.FillPrintDocument(new[]
                    {
                        new ReportRequest
                        {
                            ReportId = viewId,
                            ReportLocale = request.ReportLocale,
                            ReportParameter = request.ReportParameter
                        }
                    }, doc);
                    pdfData = FileFormatUtilities.FixedDocumentToPdf(doc);
                }
                catch(Exception ex)
                {
                    // The resolved paper size is appended to the log message before the exception
                    // is rethrown to the caller.
                    string errorMessage = ex.Message + $" // Paper width: {paperSize.Width} & height: {paperSize.Height}";
                    this.Log().Error(errorMessage, ex);
                    throw;
                }
            }
            else
            {
                try
                {
                    pdfData = File.ReadAllBytes(file);
                }
                catch (Exception ex)
                {
                    // Read failures, such as a missing file, are logged with their message only
                    // and then rethrown.
                    this.Log().Error(ex.Message);
                    throw;
                }
            }

            return pdfData;
        }

        private PdfGenerationParameters GetDefaultGenerationParameters()
        {
            return new PdfGenerationParameters
            {
                DefaultPageOrientation = PageOrientation.Portrait,
                DefaultPageSize = Size.Empty,
            };
        }

        /// <summary>
        /// Builds "prefix.subKey"; for example, prefix "Reports" and sub-key "Mail.Body" give
        /// "Reports.Mail.Body".
        /// </summary>
        private string GetKeyUsingPrefix(string subKey)
        {
            return string.Format(CultureInfo.CurrentCulture, "{0}.{1}", ResourcePrefix, subKey);
        }

        public void EmailPdf(byte[] pdf, string attachmentName, string emailAddress, DateTime currentSessionTime)
        {
            // The bytes go to a fresh temp file, which FileMode.Create overwrites, and are
            // attached under attachmentName rather than the temp file's own name.
            string attachement = Path.GetTempFileName();

            using (var fileStream = File.Open(
                attachement,
                FileMode.Create,
                FileAccess.ReadWrite,
                FileShare.None))
            {
                fileStream.Write(pdf, 0, pdf.Length);
            }

            var mail = new MailMessageUnicode();

            mail.AddAttachment(attachement, attachmentName);

            // A blank address leaves the message without a To recipient.
            if (!string.IsNullOrWhiteSpace(emailAddress))
            {
                mail.AddRecipientTo(emailAddress);
            }

            // The subject resource is a format string whose {0} receives the session date,
            // formatted by the display date provider with its second argument false.
            var subject = string.Format(CultureInfo.InvariantCulture, phoenixStringResolver.Value.GetString(GetKeyUsingPrefix("Mail.Subject.Format(SessionDate)")), displayDateTimeProvider.Value.ToShortDateString(currentSessionTime, false));
            var body = phoenixStringResolver.Value.GetString(GetKeyUsingPrefix("Mail.Body"));

            mail.SendMailPopup(subject, body);
        }

        public bool SavePdf(byte[] pdf, string suggestedFileName)
        {
            var dialog = new SaveFileDialog
            {
                Title = phoenixStringResolver.Value.GetString(GetKeyUsingPrefix("Reports.Save.Title")),
                Filter = FileFilterUtilities.BuildFileNameFilter(phoenixStringResolver.Value, FileFilter.Pdf),
                FileName = suggestedFileName
            };

            // The active window, if there is one, is passed as the dialog owner; when no window is
            // active, null is passed.
            Window window = System.Windows.Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);

            // Returns false without writing when the dialog is not confirmed. Otherwise the chosen
            // file is created or overwritten with the bytes, and true is returned.
            if (!showDialogService.ShowDialog(dialog, window).Value)
            {
                return false;
            }

            using (var fileStream = File.Open(
                dialog.FileName,
                FileMode.Create,
                FileAccess.ReadWrite,
                FileShare.None))
            {
                fileStream.Write(pdf, 0, pdf.Length);
            }

            return true;
        }
    }
}
