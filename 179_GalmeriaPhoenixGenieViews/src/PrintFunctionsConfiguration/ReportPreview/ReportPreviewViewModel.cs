using System;
using System.Diagnostics.CodeAnalysis;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.FileFormat;

namespace Galmeria.Phoenix.GenieViews.PrintFunctionsConfiguration.ReportPreview
{
    /// <summary>
    /// View-model of the report preview dialog (<see cref="ReportPreviewView"/>): shows the PDF the
    /// parameters' generation task produces and offers to save, e-mail and print it.
    /// ReportPreviewModule sets <see cref="Parameters"/> and <see cref="UsageLoggerReportData"/> when the view is built.
    /// </summary>
    [Export(typeof(ReportPreviewViewModel), IsSingleton = false)]
    public class ReportPreviewViewModel : PhoenixViewModelBase
    {
        private readonly Lazy<IUsageLogger> usageLogger;
        private readonly PdfCommands pdfCommands;
        private PdfGenerationResult preview;

        [ImportingConstructor]
        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Dependency injection")]
        public ReportPreviewViewModel(
            Lazy<IUsageLogger> usageLogger,
            Lazy<IPrintoutFilePathProvider> printoutFilePathProvider,
            IViewModelSupport viewModelSupport,
            PdfCommands.Factory pdfCommandsFactory,
            PdfFileLogic.Factory pdfFileLogicFactory)
            : base(viewModelSupport)
        {
            this.usageLogger = usageLogger;
            // The same resource prefix and file logic as the print dialog the preview opens from.
            pdfCommands = pdfCommandsFactory(pdfFileLogicFactory("String.PrintFunctionsConfiguration", printoutFilePathProvider.Value));
        }

        public ReportPreviewParameters Parameters
        {
            get => GetBackingValue<ReportPreviewParameters>();
            set
            {
                preview = null;
                SetBackingValue(value);
            }
        }

        public UsageLoggerReportData[] UsageLoggerReportData { get; set; }

        /// <summary>
        /// The dialog's title item (the caller's, or none).
        /// </summary>
        public UIDataItem TitleItem => Parameters?.Title;

        /// <summary>
        /// The previewed report as PDF, generated once per parameters with their default page settings.
        /// </summary>
        public byte[] PdfData => GetPreview()?.PdfData;

        private PdfGenerationResult GetPreview()
        {
            var task = Parameters?.GenerationTask;
            if (preview == null && task != null && task.IsAvailable())
            {
                preview = task.GeneratePdf(Parameters.DefaultGenerationParameters);
            }

            return preview;
        }

        protected override void AddCommands()
        {
            base.AddCommands();
            Func<byte[]> generate = () => PdfData;
            Commands.Add(pdfCommands.GetSavePdfCommand(generate, HasReport, LogAction(usageLogger.Value.ReportSavedToPdf)));
            Commands.Add(pdfCommands.GetEmailPdfCommand(generate, HasReport, LogAction(usageLogger.Value.ReportEmailCreated)));
            Commands.Add(new UICommand(Print, HasReport) { Id = "Print", LabelKey = "String.PrintFunctionsConfiguration.Command.PrintPdf.Label" });
            Commands.Add(new UICommand(Close) { Id = "Cancel", LabelKey = "String.PrintFunctionsConfiguration.Command.Close.Label" });
        }

        private bool HasReport()
        {
            return Parameters?.GenerationTask != null;
        }

        /// <summary>
        /// Prints through the print command of the parameters' task, in the default orientation they name.
        /// </summary>
        private void Print()
        {
            var orientation = Parameters.DefaultGenerationParameters?.DefaultPageOrientation ?? PageOrientation.Portrait;
            pdfCommands.GetPrintPdfCommand(Parameters.GenerationTask, orientation, null, LogAction(usageLogger.Value.ReportPrinted)).Execute(null);
        }

        private Action LogAction(Action<UsageLoggerReportData[], string> logFunction)
        {
            var viewName = typeof(ReportPreviewView).FullName;
            return () => logFunction(UsageLoggerReportData ?? Array.Empty<UsageLoggerReportData>(), viewName);
        }

        private void Close()
        {
            DialogResult = false;
        }
    }
}
