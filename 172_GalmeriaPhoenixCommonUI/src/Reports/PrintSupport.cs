/*
 * Turns report requests into a WPF FixedDocument and either hands it to a preview command or sends
 * it to a printer chosen in the print dialog. For each request a view is built from the view
 * factory catalog and split into pages by ReportPaginator. Each page is wrapped in a FixedPage
 * sized to the document's page size minus its margins. Before printing, the document is shown in
 * an invisible modal window so its content is rendered, and that window closes itself at
 * background priority after its first render. While the document is in use, a
 * SuppressControlFactoryCleanupEvent is published with true and later with false, and created
 * views then get CleanupAfterClosing.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Threading;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Shell;
using Galmeria.Phoenix.Composition;
using ILoggable = Galmeria.Phoenix.ApplicationService.LoggingService.ILoggable;
using MessageBox = System.Windows.MessageBox;

namespace Galmeria.Phoenix.CommonUI.Reports
{
    /// <summary>
    /// Implements help functions for printing capability.
    /// </summary>
    [Export(typeof(IPrintSupport), IsSingleton = true)]
    public class PrintSupport : IPrintSupport, ILoggable
    {
        private readonly Lazy<IUiResourceManager> uiResourceManager;
        private readonly Lazy<IViewFactoryCatalog> viewFactoryCatalog;
        private readonly Lazy<ICommandCatalog> commandCatalog;
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<IDisplayDateTimeProvider> displayDateTimeProvider;
        private readonly Lazy<IPrinterConfig> printerConfig;
        private readonly Lazy<IWaitIndicator> waitIndicator;
        /// <summary>
        /// Fallback page size. These are A4's width and height in hundredths of an inch, the unit
        /// PaperSize reports in GetDefaultPageSize.
        /// </summary>
        private readonly Size SizeA4 = new Size(827, 1169);
        /// <summary>
        /// Guards against re-entry. isShowingPreview is cleared by the preview's
        /// CleanupAfterClosing action, and isPrinting is cleared in a finally block when
        /// PrintWithoutPreview returns.
        /// </summary>
        private bool isShowingPreview;
        private bool isPrinting;

        private readonly Lazy<ILogging<PrintSupport>> logging;
        public ILogging Logging => logging?.Value;

        [ImportingConstructor]
        public PrintSupport(
            Lazy<IUiResourceManager> uiResourceManager,
            Lazy<IViewFactoryCatalog> viewFactoryCatalog,
            Lazy<ICommandCatalog> commandCatalog,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
            Lazy<IPrinterConfig> printerConfig,
            Lazy<IWaitIndicator> waitIndicator,
            [Instance(IsOptional = true)] Lazy<ILogging<PrintSupport>> logging = null)
        {
            this.logging = logging;
            this.uiResourceManager = uiResourceManager;
            this.viewFactoryCatalog = viewFactoryCatalog;
            this.commandCatalog = commandCatalog;
            this.eventAggregator = eventAggregator;
            this.displayDateTimeProvider = displayDateTimeProvider;
            this.printerConfig = printerConfig;
            this.waitIndicator = waitIndicator;
        }

        public Size GetPrintableAreaSize()
        {
            // A new PrintDialog reports the printable area of its current queue in
            // device-independent units (1/96 inch).
            var pd = new PrintDialog();
            return new Size(pd.PrintableAreaWidth, pd.PrintableAreaHeight);
        }

        public PaperSize GetDefaultPaperSize()
        {
            PaperSize paperSize = null;
            // The printer lookup runs on a pool thread and is waited on for at most 2000 ms. On
            // timeout a warning is logged and null is returned, although the task may still finish
            // later. An exception from the lookup surfaces from Wait as an AggregateException.
            if (false == System.Threading.Tasks.Task.Run(() => paperSize = printerConfig.Value.GetDefaultPrinterPaperSize()).Wait(2000))
            {
                this.Log().Warn($"printDialog.PrinterSettings.DefaultPageSettings unsafe timeout, probably" +
                                " invalid printer is set as default system printer.");
            }

            return paperSize;
        }

        public Size GetDefaultPageSize()
        {
            var paperSize = GetDefaultPaperSize();
            // A null paper size, from a timeout or a failed lookup, falls back to SizeA4;
            // otherwise the PaperSize dimensions are returned unchanged.
            if (paperSize != null)
            {
                return new Size(paperSize.Width, paperSize.Height);
            }

            return SizeA4;
        }

        public void ShowPreviewDialog(IList<ReportRequest> reportRequests)
        {
            if (isShowingPreview)
            {
                return;
            }
            // This flag is cleared again by the CleanupAfterClosing action handed to the preview
            // command.
            isShowingPreview = true;

            // The preview itself is shown by the command registered as "ShowPrintPreview" that
            // takes a PrintPreviewData; if no such command exists, nothing is shown.
            var command = commandCatalog.Value.GetCommand("ShowPrintPreview") as UICommand<PrintPreviewData>;
            if (command == null)
            {
                return;
            }

            var printDialog = new PrintDialog();
            // The dialog is not shown here; it only supplies the printable area used as the page
            // size.
            var doc = CreateEmptyDocument(printDialog);

            IList<FrameworkElement> createdViews = FillPrintDocumentInternal(reportRequests, doc);
            // CleanupAfterClosing undoes what this method sets up: it lifts suppression, clears
            // isShowingPreview and lets each created PhoenixViewBase clean up. Views of other
            // types are skipped.
            var previewData = new PrintPreviewData
            {
                Document = doc,
                CleanupAfterClosing = () =>
                {
                    PublishSuppressEvent(false);
                    isShowingPreview = false;
                    createdViews.ForEach(createdView => (createdView as PhoenixViewBase)?.CleanupAfterClosing());
                }
            };
            // Suppression is published before the command executes, so it is in effect while the
            // preview shows the views.
            PublishSuppressEvent(true);
            command.Execute(previewData);
        }

        public void PrintWithoutPreview(IList<ReportRequest> reportRequests)
        {
            if (isPrinting)
            {
                return;
            }
            isPrinting = true;

            try
            {
                var printDialog = new PrintDialog(); 
                // ShowDialog returns a nullable bool and only an explicit true continues.
                // Cancelling prints nothing but still clears isPrinting.
                var resultOK = printDialog.ShowDialog();
                if (resultOK == true)
                {
                    var doc = CreateEmptyDocument(printDialog);

                    IList<FrameworkElement> createdViews = FillPrintDocumentInternal(reportRequests, doc);
                    PublishSuppressEvent(true);
                    try
                    {
                        // Showing the document in a hidden modal window makes WPF render the page
                        // visuals first. This call blocks until that window closes itself after
                        // rendering.
                        ShowDocumentOnHiddenWindow(doc);

                        // "Prototype Report" is the job description passed to the print queue.
                        printDialog.PrintDocument(doc.DocumentPaginator, "Prototype Report");
                    }
                    finally
                    {
                        // Runs even if rendering or printing throws, so suppression is lifted and
                        // the views are cleaned up.
                        PublishSuppressEvent(false);
                        createdViews.ForEach(createdView => (createdView as PhoenixViewBase)?.CleanupAfterClosing());
                    }
                }
            }
            finally
            {
                isPrinting = false;
            }
        }

        private void PublishSuppressEvent(bool suppress)
        {
            // Every suppress event from this class uses scope "Print", and each true is followed
            // later by a false from the same operation.
            eventAggregator.Value.Publish(new SuppressControlFactoryCleanupEvent { ScopeId = "Print", SuppressCleanup = suppress });
        }

        private void ShowDocumentOnHiddenWindow(FixedDocument view)
        {
            this.Log().Debug("HiddenPrintWindow ShowDialog()");
            // Zero opacity, no border, minimized state and no taskbar entry keep the window
            // invisible. WPF allows AllowsTransparency only together with WindowStyle.None.
            var window = new Window
            {
                Content = view,
                Opacity = 0,
                ShowInTaskbar = false,
                AllowsTransparency = true,
                WindowStyle = WindowStyle.None,
                WindowState = WindowState.Minimized
            };
            window.ContentRendered += OnHiddenWindowContentRendered;
            // ShowDialog runs a nested message loop. It returns only after
            // OnHiddenWindowContentRendered sets DialogResult or closes the window.
            window.ShowDialog();
        }

        private void OnHiddenWindowContentRendered(object sender, System.EventArgs e)
        {
            this.Log().Debug("HiddenPrintWindow ContentRendered");
            var window = (Window)sender;
            // Unsubscribed at once so the handler acts on the first render only.
            window.ContentRendered -= OnHiddenWindowContentRendered;
            // Starts the wait indicator's timers so a long print render can switch to the wait
            // cursor.
            waitIndicator.Value.Start();
            // Closing is deferred to Background priority, which runs after pending render work, so
            // the content is laid out and drawn before the modal loop ends.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (System.Action)(() =>
            {
                this.Log().Debug("HiddenPrintWindow Set DialogResult");
                try
                {
                    // Setting DialogResult on a window shown with ShowDialog closes it. An
                    // InvalidOperationException falls back to an explicit Close; if that also
                    // fails, the error is logged and rethrown on the dispatcher.
                    window.DialogResult = true;
                }
                catch (InvalidOperationException ex)
                {
                    this.Log().Error($"HiddenPrintWindow failed when closing: {ex.Message}", ex);
                    try
                    {
                        this.Log().Debug("HiddenPrintWindow try to close");
                        window.Close();
                    }
                    catch (Exception exception)
                    {
                        this.Log().Error("HiddenPrintWindow - Not possible to close!", exception);
                        throw;
                    }
                }
            }));
        }

        /// <summary>
        /// Fills a document supplied by the caller and renders it through the hidden window, with
        /// suppression on only during that render. Cleaning up the returned views is left to the
        /// caller.
        /// </summary>
        public IList<FrameworkElement> FillPrintDocument(IEnumerable<ReportRequest> reportRequests, FixedDocument document)
        {
            IList<FrameworkElement> createdViews = FillPrintDocumentInternal(reportRequests, document);

            PublishSuppressEvent(true);
            ShowDocumentOnHiddenWindow(document);
            PublishSuppressEvent(false);

            return createdViews;
        }
        
        /// <summary>
        /// Requests whose view cannot be created are skipped, so the returned list can be shorter
        /// than the request list. An empty report id throws an ArgumentException from
        /// GetReportView.
        /// </summary>
        private IList<FrameworkElement> FillPrintDocumentInternal(IEnumerable<ReportRequest> reportRequests, FixedDocument document)
        {
            var createdViews = new List<FrameworkElement>();
            foreach (ReportRequest request in reportRequests)
            {
                var view = GetReportView(request.ReportId, request.ReportLocale, request.ReportParameter) as FrameworkElement;
                if (view == null)
                {
                    continue;
                }

                // The request's locale is attached before pagination. A non-null Title from a
                // PhoenixViewModelBase data context is copied to the view's TitleProperty.
                view.SetValue(PhoenixStringExtension.LocaleProperty, request.ReportLocale);
                var title = (view.DataContext as PhoenixViewModelBase)?.Title;
                if (title != null)
                {
                    view.SetValue(PhoenixViewBase.TitleProperty, title);
                }

                createdViews.Add(view);

                // Pages are cut to the document's page size and appended in order, so reports
                // follow one another in request order.
                var pages = ReportPaginator.CreateReportPages(view, document.DocumentPaginator.PageSize, displayDateTimeProvider);
                foreach (var page in pages)
                {
                    AddPrintPage(page, document);
                }
            }

            return createdViews;
        }

        public bool ReportViewExists(string reportId)
        {
            // A report id counts as existing when the catalog holds a factory for it.
            return viewFactoryCatalog.Value.GetOrNull(reportId) != null;
        }

        private IView GetReportView(string reportId, string locale, object parameter)
        {
            if (string.IsNullOrEmpty(reportId))
            {
                throw new ArgumentException("Printout name can not be empty");
            }

            var factory = viewFactoryCatalog.Value.GetOrNull(reportId);
            if (factory != null)
            {
                // The factory takes (id, parameter, locale), while this method receives (id,
                // locale, parameter).
                return factory.Constructor(reportId, parameter, locale);
            }

            this.Log().Warn("Missing print report for id = {0}",reportId);
            return null;
        }

        public FixedDocument CreateEmptyDocument(PrintDialog printDialog)
        {
            // The page size is the dialog's printable area, or SizeA4 when no dialog is given.
            var document = new FixedDocument
                {
                    DocumentPaginator =
                        {
                            PageSize = printDialog != null ? new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight) : SizeA4
                        }
                };

            return document;
        }

        private void AddPrintPage(FrameworkElement page, FixedDocument document)
        {
            // The page fills the page size less its own margins, clamped at 0. For example, a
            // width of 816 with margins of 20 and 20 gives 776.
            page.Width = Math.Max(0, document.DocumentPaginator.PageSize.Width - (page.Margin.Left + page.Margin.Right));
            page.Height = Math.Max(0, document.DocumentPaginator.PageSize.Height - (page.Margin.Top + page.Margin.Bottom));
            // Printed pages need no mouse interaction, so hit testing is switched off.
            page.IsHitTestVisible = false;
            var fixedPage = new FixedPage();
            fixedPage.Children.Add(page);

            // A PageContent takes its FixedPage through IAddChild.
            var pageContent = new PageContent();
            ((IAddChild)pageContent).AddChild(fixedPage);
            document.Pages.Add(pageContent);
        }
    }
}
