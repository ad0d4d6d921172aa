using System;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Reports;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.FileFormat;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.PrintFunctionsConfiguration
{
    /// <summary>
    /// The application's report/printout task generator (179's PdfTaskGeneratorBase with this application's
    /// pair-accessories printout): the accessories sheet is the info-sheet file of the selected instruments,
    /// as the care-and-maintenance and technical-data sheets (the path provider maps "PAIR_ACCESSORIES" per style,
    /// fitting level and family).
    /// </summary>
    [Export(typeof(IPdfTaskGenerator), IsSingleton = true)]
    public class GeniePdfTaskGenerator : PdfTaskGeneratorBase
    {
        private readonly Lazy<IPrintoutFilePathProvider> printoutFilePathProvider;
        private readonly Lazy<ISelectionSupport> selectionSupport;

        [ImportingConstructor]
        public GeniePdfTaskGenerator(Lazy<IClfsManager> clfsManager, Lazy<IAutoFitManager> autoFitManager, Lazy<IFittingSupport> fittingSupport, Lazy<ITinnitusSupport> tinnitusSupport,
            Lazy<IPrintSupport> printSupport, Lazy<ISelectionSupport> selectionSupport, Lazy<IUiResourceManager> uiResourceManager, Lazy<ITransferSettingsReportDataStorage> transferSettingsReportDataStorage,
            Lazy<IPrintoutFilePathProvider> printoutFilePathProvider)
            : base(clfsManager, autoFitManager, fittingSupport, tinnitusSupport, printSupport, selectionSupport, uiResourceManager, transferSettingsReportDataStorage, printoutFilePathProvider)
        {
            this.printoutFilePathProvider = printoutFilePathProvider;
            this.selectionSupport = selectionSupport;
        }

        protected override IPdfGenerator GetAccessoriesPdfGenerator(string printoutId)
        {
            return new InstrumentBasedPdfGenerator(printoutId, printoutFilePathProvider.Value, selectionSupport);
        }
    }
}
