/*
 * Backs the coloring book print dialog: it loads the configured coloring books, shows each as a
 * checkable page command, and lets the user print or preview the checked ones. Initialize builds
 * Pages from the configuration document and wires every page's change notification to refresh the
 * selection counter, while AddCommands creates the print, preview, select-all, select-none,
 * counter and cancel commands. Print and Preview both turn the checked pages into ColoringPage
 * keys on a SelectedColoringBooks PDF task in landscape flipped orientation; print sends it to the
 * printer, and preview hands it to the OpenReportsPreviewDialog command.
 */
namespace Galmeria.Phoenix.GenieViews.ColoringBookPrint
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CommonUI;
    using Composition;
// using PhoenixCommonUI;
    using CommonUI.Support;
    using CommonUI.Support.FileFormat;
    using Configuration.FeatureToggles;
    using PrintFunctionsConfiguration;
    using PrintFunctionsConfiguration.ReportPreview;

    [Export(typeof(ColoringBookPrintViewModel), IsSingleton = false)]
    public class ColoringBookPrintViewModel : PhoenixViewModelBase
    {
        /// <summary>
        /// The services are wrapped in Lazy, so each is resolved only when first used:
        /// configuration in Initialize, the PDF services only when printing or previewing.
        /// </summary>
        private readonly Lazy<IConfigurationManagerSupport> configurationManagerSupport;
        private readonly Lazy<IPdfTaskGenerator> pdfTaskGenerator;
        private readonly Lazy<IPdfFileSupport> pdfFileSupport;

        /// <summary>
        /// One command per configured coloring book, in document order; IsChecked marks whether
        /// that book is selected, and Id carries the book Id used as the print key.
        /// </summary>
        public UICollection<UICommand> Pages { get; } = new UICollection<UICommand>();

        [ImportingConstructor]
        public ColoringBookPrintViewModel(
            Lazy<IConfigurationManagerSupport> configurationManagerSupport,
            IViewModelSupport viewModelSupport,
            Lazy<IPdfTaskGenerator> pdfTaskGenerator,
            Lazy<IPdfFileSupport> pdfFileSupport)
            : base(viewModelSupport)
        {
            this.configurationManagerSupport = configurationManagerSupport;
            this.pdfTaskGenerator = pdfTaskGenerator;
            this.pdfFileSupport = pdfFileSupport;
        }

        public IUICommand SelectAllCommand { get; private set; }
        public IUICommand SelectNoneCommand { get; private set; }
        public UICommand SelectedItemsCommand { get; private set; }
        public IUICommand CancelCommand { get; private set; }

        public override void Initialize()
        {
            base.Initialize();

            // Reads the ColoringBooks document from the CommonUI configuration scope; every entry
            // becomes one unchecked page.
            ColoringBookConfiguration coloringBooks = this.configurationManagerSupport.Value.LoadConfigurationDocument<ColoringBookConfiguration>("ColoringBooks", "CommonUI");

            this.Pages.AddRange(coloringBooks.ColoringBooks.Select(coloringBook => new UICommand { Id = coloringBook.Id, IsChecked = false }));

            // The handler dereferences SelectedItemsCommand, so AddCommands must have assigned it
            // before any page property changes; each change re-evaluates the counter label.
            this.Pages.ForEach(page => { page.PropertyChanged += (sender, args) => this.SelectedItemsCommand.Refresh(); });
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // Print and Preview share CanExecutePreview, so both are enabled only while at least
            // one page is checked.
            this.Commands.Add(
                new UICommand(this.ExecutePrint, this.CanExecutePreview)
                    { Id = "Print", LabelKey = "String.ColoringBooks.Command.Print.Label" , IsPreferred = true});

            this.Commands.Add(
                new UICommand(this.ExecutePreview, this.CanExecutePreview)
                    { Id = "Preview", LabelKey = "String.ColoringBooks.Command.Preview.Label" });

            this.SelectedItemsCommand = new UICommand
            {
                Id = "SelectedItems"
            };
            // The toggle only switches the resource key of the counter label; the counting logic
            // is the same either way.
            string selectedItemsLabel = this.IsFeatureEnabled(FeatureName.NewPatientFrontEndSupport) ? "String.ColoringBooks.Command.SelectedItems.Label.Zentatra" : "String.ColoringBooks.Command.SelectedItems.Label";
            // The delegate is evaluated on each refresh, so the count is live: with three pages
            // and two checked, the label is the localized text followed by ": 2".
            this.SelectedItemsCommand.SetResourceLabelDelegate(() => this.GetLocalizedString(selectedItemsLabel) + ": " +
                        this.Pages.Count(page => page.IsChecked));


            // Setting IsChecked on each page fires one PropertyChanged per page, and each of those
            // refreshes the counter; the graphic is dropped when the new front end is enabled.
            this.SelectAllCommand = new UICommand(() => this.Pages.ForEach(page => page.IsChecked = true))
            {
                LabelKey = "String.ColoringBooks.Command.SelectAll.Label",
                GraphicKey = this.IsFeatureEnabled(FeatureName.NewPatientFrontEndSupport) ? null : "PediatricFitting.SelectAll",
                Id = "SelectAll"
            };

            this.SelectNoneCommand = new UICommand(() => this.Pages.ForEach(page => page.IsChecked = false))
            {
                LabelKey = "String.ColoringBooks.Command.SelectNone.Label",
                GraphicKey = this.IsFeatureEnabled(FeatureName.NewPatientFrontEndSupport) ? null : "PediatricFitting.SelectNone",
                Id = "SelectNone"
            };

            this.CancelCommand = new UICommand(this.ExecuteCancel)
            {
                Id = "Cancel",
                LabelKey = "String.Common.Command.Cancel.Label"
            };

            // CancelCommand is always created, but it joins Commands only in the old front end;
            // with the toggle on it is reachable only through the property.
            if (!this.IsFeatureEnabled(FeatureName.NewPatientFrontEndSupport))
            {
                this.Commands.Add(CancelCommand);
            }
        }

        private void ExecuteCancel()
        {
            this.DialogResult = true;
        }

        private void ExecutePrint()
        {
            PdfGenerationTask printout = this.pdfTaskGenerator.Value.CreateGenerationTask(PrintoutId.SelectedColoringBooks);
            // Only checked pages are sent, in Pages order; for checked pages with Ids "a" and "c",
            // Parameter holds two ColoringPage objects with Keys "a" and "c".
            printout.Parameter = this.Pages.Where(p => p.IsChecked).Select(p => new ColoringPage { Key = p.Id }).ToArray();
            this.pdfFileSupport.Value.PrintPdf(printout,PageOrientation.LandscapeRotateFlipX);
        }

        private void ExecutePreview()
        {
            ReportPreviewParameters parameters = GetReportPreviewParameters(this.Pages);
            // Preview does not render here; it delegates to the command registered as
            // OpenReportsPreviewDialog, passing the prepared task and defaults.
            this.GetCommand("OpenReportsPreviewDialog").Execute(parameters);
        }

        /// <summary>
        /// Builds the same task and page selection as ExecutePrint, plus a title and the landscape
        /// flipped default orientation for the preview dialog.
        /// </summary>
        private ReportPreviewParameters GetReportPreviewParameters(IEnumerable<UICommand> pages)
        {
            PdfGenerationTask task = this.pdfTaskGenerator.Value.CreateGenerationTask(PrintoutId.SelectedColoringBooks);
            task.Parameter = pages.Where(p => p.IsChecked).Select(p => new ColoringPage { Key = p.Id }).ToArray();
            return new ReportPreviewParameters
            {
                Title = new UIDataItem { LabelKey = "String.ColoringBookPreview.Title" },
                GenerationTask = task,
                DefaultGenerationParameters = new PdfGenerationParameters
                {
                    DefaultPageOrientation = PageOrientation.LandscapeRotateFlipX
                }
            };
        }

        private bool CanExecutePreview()
        {
            return this.Pages.Any(p => p.IsChecked);
        }
    }
}
