/*
 * Registers a modal report-preview dialog and two commands with the module framework. The
 * OpenReportsPreviewDialog command stores the incoming parameters and the usage data that the
 * generation task logs in fields, then activates "ReportPreviewView". The view factory's
 * initializer copies those two fields into the new view model, so they must be set before
 * activation. Which view class backs the dialog is chosen once, in Initialize, from the
 * AccessibilityPackAdvanced feature toggle. The ShowPrintPreview command instead opens a plain WPF
 * document viewer for pages laid out elsewhere and runs their cleanup when the viewer closes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Reports;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.FileFormat;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.PrintFunctionsConfiguration.ReportPreview
{
    /// <summary>
    /// Exported as a singleton, so the parameters and usage-data fields are shared by every dialog
    /// opened through this instance and hold the values from the latest call.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class ReportPreviewModule : Module
    {
        /// <summary>
        /// Each service is wrapped in Lazy and resolved only on first use through .Value.
        /// </summary>
        private readonly Lazy<IViewController> viewController;

        private readonly Lazy<IConfirmationService> confirmationService;

        private readonly Lazy<IUsageLogger> usageLogger;

        private readonly Lazy<IUiResourceManager> uiResourceManager;

        private UsageLoggerReportData[] usageLoggerReportData;

        /// <summary>
        /// Read, together with usageLoggerReportData, by the view-model initializer each time the
        /// preview view is created.
        /// </summary>
        private ReportPreviewParameters parameters;

        [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "IModuleSupport used indirectly by Unity")]
        [ImportingConstructor]
        public ReportPreviewModule(
            Lazy<IViewController> viewController,
            Lazy<IConfirmationService> confirmationService,
            Lazy<IUsageLogger> usageLogger,
            Lazy<IUiResourceManager> uiResourceManager,
            IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
            this.viewController = viewController;
            this.confirmationService = confirmationService;
            this.usageLogger = usageLogger;
            this.uiResourceManager = uiResourceManager;
        }

        public override void Initialize()
        {
            // For AccessibilityPack advanced toggle only
            if (IsFeatureEnabled(FeatureName.AccessibilityPackAdvanced))
            {
                // Both branches register under the same view name and region, so callers activate
                // "ReportPreviewView" whatever the toggle says; only the view type differs.
                RegisterViewFactory<ReportPreviewView, ReportPreviewViewModel>("ReportPreviewView", "ModalDialogRegion", (vm) =>
                {
                    vm.Parameters = this.parameters;
                    vm.UsageLoggerReportData = this.usageLoggerReportData;
                }, null);
            }
            else
            {
                RegisterViewFactory<ReportPreviewOldView, ReportPreviewViewModel>("ReportPreviewView", "ModalDialogRegion", (vm) =>
                {
                    vm.Parameters = this.parameters;
                    vm.UsageLoggerReportData = this.usageLoggerReportData;
                }, null);
            }

            var openReportsPreviewDialog = new UICommand<ReportPreviewParameters>(this.OpenReportsPreviewDialog) { Id = "OpenReportsPreviewDialog" };
            RegisterCommand(openReportsPreviewDialog);

            // The print support's preview of the pages it laid out (IPrintSupport.ShowPreviewDialog).
            RegisterCommand(new UICommand<PrintPreviewData>(ShowPrintPreview) { Id = "ShowPrintPreview" });
        }

        /// <summary>
        /// Shows the document in a viewer window over the main window until the user closes it; the print support then
        /// releases the views the pages were made of.
        /// </summary>
        private static void ShowPrintPreview(PrintPreviewData previewData)
        {
            var window = new System.Windows.Window
            {
                Content = new System.Windows.Controls.DocumentViewer { Document = previewData.Document },
                Owner = System.Windows.Application.Current?.MainWindow,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                ShowInTaskbar = false
            };
            // Subscribed before ShowDialog, which blocks until the window closes, so the cleanup
            // runs once the user closes the viewer.
            window.Closed += (sender, e) => previewData.CleanupAfterClosing?.Invoke();
            window.ShowDialog();
        }

        private void OpenReportsPreviewDialog(ReportPreviewParameters previewParameters)
        {
            // Stored before the null check, so a call without a generation task still replaces the
            // parameters that the next created view would read.
            this.parameters = previewParameters;

            if (previewParameters?.GenerationTask == null)
            {
                return;
            }

            // The view-model initializer reads the usage data too, so it is computed before ActivateView.
            this.usageLoggerReportData = this.parameters.GenerationTask.LogReportGeneration(this.uiResourceManager);
            this.viewController.Value.ActivateView("ReportPreviewView");

            // In single-report mode only the first usage entry is logged, through the
            // single-preview call; otherwise the whole array is logged.
            if (this.parameters.SingleReportMode)
            {
                this.usageLogger.Value.PrintDialogSinglePreviewOpened(this.usageLoggerReportData[0]);
            }
            else
            {
                this.usageLogger.Value.PrintDialogPreviewOpened(this.usageLoggerReportData);
            }
        }
    }

    public class ReportPreviewParameters
    {
        public UIDataItem Title { get; set; }

        public IPdfGenerationTask GenerationTask { get; set; }

        /// <summary>
        /// Each parameters object starts with its own default generation parameters and in
        /// single-report mode unless a caller overrides them.
        /// </summary>
        public PdfGenerationParameters DefaultGenerationParameters { get; set; } = new PdfGenerationParameters();

        public bool SingleReportMode { get; set; } = true;
    }
}
