/*
 * Turns a report id into a PDF generation task whose availability can depend on the current
 * fitting session. CreateGenerationTask asks GetPdfGenerator for one of three concrete generator
 * kinds, or for the accessories generator that a derived class supplies. It builds a localized
 * bookmark key, then wraps the generator in a task. For five report ids the task is a nested
 * subclass that queries one service with the session id in its constructor and ANDs that stored
 * flag into IsAvailable. Services stay lazy until a task or generator resolves them, and the
 * default paper size is fetched once and then shared by every view-based generator.
 */
using System;
using System.Drawing.Printing;
using System.Globalization;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Reports;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.FileFormat;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;

namespace Galmeria.Phoenix.GenieViews.PrintFunctionsConfiguration
{
  public abstract class PdfTaskGeneratorBase : IPdfTaskGenerator
  {
    private readonly Lazy<IClfsManager> clfsManager;
    private readonly Lazy<IAutoFitManager> autoFitManager;
    private readonly Lazy<IFittingSupport> fittingSupport;
    private readonly Lazy<ITinnitusSupport> tinnitusSupport;
    private readonly Lazy<IPrintSupport> printSupport;
    private readonly Lazy<ISelectionSupport> selectionSupport;
    private readonly Lazy<IUiResourceManager> uiResourceManager;
    private readonly Lazy<ITransferSettingsReportDataStorage> transferSettingsReportDataStorage;
    private readonly Lazy<IPrintoutFilePathProvider> printoutFilePathProvider;
    private readonly Lazy<PaperSize> paperSize;

    /// <summary>
    /// Only GetPdfGenerator calls this, and only for PairAccessories, so each derived class decides
    /// how accessory printouts are produced.
    /// </summary>
    protected abstract IPdfGenerator GetAccessoriesPdfGenerator(string printoutId);

    [ImportingConstructor]
    public PdfTaskGeneratorBase(Lazy<IClfsManager> clfsManager, Lazy<IAutoFitManager> autoFitManager, Lazy<IFittingSupport> fittingSupport, Lazy<ITinnitusSupport> tinnitusSupport,
      Lazy<IPrintSupport> printSupport, Lazy<ISelectionSupport> selectionSupport, Lazy<IUiResourceManager> uiResourceManager, Lazy<ITransferSettingsReportDataStorage> transferSettingsReportDataStorage,
      Lazy<IPrintoutFilePathProvider> printoutFilePathProvider)
    {
      this.clfsManager = clfsManager;
      this.autoFitManager = autoFitManager;
      this.fittingSupport = fittingSupport;
      this.tinnitusSupport = tinnitusSupport;
      this.printSupport = printSupport;
      this.selectionSupport = selectionSupport;
      this.uiResourceManager = uiResourceManager;
      this.transferSettingsReportDataStorage = transferSettingsReportDataStorage;
      // The lambda reads this.printSupport only when Value is first read, so the default paper
      // size is fetched at most once and then cached for all generators that share this Lazy.
      paperSize = new Lazy<PaperSize>(()=>this.printSupport.Value.GetDefaultPaperSize());
      this.printoutFilePathProvider = printoutFilePathProvider;
    }

    /// <summary>
    /// The tinnitus state is read once in the constructor, so a task built before tinnitus is
    /// switched on stays unavailable. IsVisible is not overridden, so visibility keeps the base
    /// rule even when the task is unavailable.
    /// </summary>
    class TinitusGenerationTask : PdfGenerationTask
    {
      private readonly bool isTinnitusAvailable;
      public TinitusGenerationTask(IPdfGenerator generator, string fittingSessionId, Lazy<ITinnitusSupport> tinnitusSupport) : base(generator, PrintoutId.TinnitusGuide.ToString())
      {
        // Reading Value here resolves the tinnitus service when the task is created, not when the
        // report is printed.
        isTinnitusAvailable = tinnitusSupport.Value.IsTinnitusOn(fittingSessionId);
      }

      public override bool IsAvailable()
      {
        return isTinnitusAvailable && base.IsAvailable();
      }
    }

    class VerifitGenerationTask : PdfGenerationTask
    {
      private readonly bool hasVerifitPrintData;
      public VerifitGenerationTask(IPdfGenerator generator, string fittingSessionId, Lazy<IClfsManager> clfsManager) : base(generator, PrintoutId.VeriFitReport.ToString())
      {
        // A null print data result for the session means no Verifit report. Because IsVisible
        // returns IsAvailable, the report is then hidden as well as disabled.
        hasVerifitPrintData = clfsManager.Value.GetPrintData(fittingSessionId) != null;
      }

      public override bool IsAvailable()
      {
        return hasVerifitPrintData && base.IsAvailable();
      }

      public override bool IsVisible()
      {
        return IsAvailable();
      }
    }

    class AutofitGenerationTask : PdfGenerationTask
    {
      private readonly bool hasAutoFitResult;
      public AutofitGenerationTask(IPdfGenerator generator, string fittingSessionId, Lazy<IAutoFitManager> autoFitManager) : base(generator, PrintoutId.AutoFitReport.ToString())
      {
        // Uses the same manager as the speech mapping task but asks about the AutofitGoal
        // procedure, so the two reports can be available independently.
        hasAutoFitResult = autoFitManager.Value.HasAutoFitPrintReportResults(fittingSessionId, RemProcedure.AutofitGoal);
      }

      public override bool IsAvailable()
      {
        return hasAutoFitResult && base.IsAvailable();
      }

      public override bool IsVisible()
      {
        return IsAvailable();
      }
    }

    class SpeechmappingGenerationTask : PdfGenerationTask
    {
      private readonly bool hasSpeechmappingResult;
      public SpeechmappingGenerationTask(IPdfGenerator generator, string fittingSessionId, Lazy<IAutoFitManager> autoFitManager) : base(generator, PrintoutId.SpeechmappingReport.ToString())
      {
        // Same check as the AutoFit task, but for the SpeechMapping procedure.
        hasSpeechmappingResult = autoFitManager.Value.HasAutoFitPrintReportResults(fittingSessionId, RemProcedure.SpeechMapping);
      }

      public override bool IsAvailable()
      {
        return hasSpeechmappingResult && base.IsAvailable();
      }

      public override bool IsVisible()
      {
        return IsAvailable();
      }
    }

    class TransferSettingsGenerationTask : PdfGenerationTask
    {
      private readonly bool hasTransferSettingsResultsAvailable;
      public TransferSettingsGenerationTask(IPdfGenerator generator, string fittingSessionId, Lazy<ITransferSettingsReportDataStorage> transferSettingsReportAccessProvider) : 
        base(generator, PrintoutId.ClientReportTransferSettings.ToString())
      {
        // The report counts as available only when transfer operation details were stored for this
        // session; a null result disables it.
        hasTransferSettingsResultsAvailable = transferSettingsReportAccessProvider.Value.ReadTransferOperationDetailsFromSession(fittingSessionId)!=null;
      }

      public override bool IsAvailable()
      {
        return hasTransferSettingsResultsAvailable && base.IsAvailable();
      }
    }

    /// <summary>
    /// The case lists group report ids by generator kind. Any id that is not listed returns null,
    /// and CreateGenerationTask passes that null on to the task unchanged.
    /// </summary>
    private IPdfGenerator GetPdfGenerator(PrintoutId printoutId)
    {
      switch (printoutId)
      {
        case PrintoutId.ClientReport:
        case PrintoutId.ClientReportSimple:
        case PrintoutId.ClientReportGraphs:
        case PrintoutId.ClientReportNumbers:
        case PrintoutId.ClientReportFull:
        case PrintoutId.UserInstruction:
        case PrintoutId.AutoFitReport:
        case PrintoutId.VeriFitReport:
        case PrintoutId.SpeechmappingReport:
        case PrintoutId.UserInstructionsAudioClip:
        case PrintoutId.TinnitusGuide:
        case PrintoutId.TitlePage:
        case PrintoutId.SelectedColoringBooks:
        case PrintoutId.ClientReportTransferSettings:
          // The Lazy wrappers are passed through unresolved, so the UI resources, print support
          // and shared paper size are resolved only if this generator uses them.
          return new ViewBasedPdfGenerator(printoutId.ToString(), this.uiResourceManager, printSupport, paperSize);
        case PrintoutId.CommunicationStrategies:
          // Unlike the view-based branch, this resolves the file path provider immediately.
          return new FileBasedPdfGenerator(printoutId.ToString(), printoutFilePathProvider.Value) ;
        case PrintoutId.PairAccessories:
          return GetAccessoriesPdfGenerator(printoutId.ToString());
        case PrintoutId.CareAndMaintenance:
        case PrintoutId.TechnicalData:
          return new InstrumentBasedPdfGenerator(printoutId.ToString(), printoutFilePathProvider.Value, selectionSupport);
        default:
          return null;
      }
    }

    public PdfGenerationTask CreateGenerationTask(PrintoutId reportId)
    {
      var pdfGenerator = GetPdfGenerator(reportId);
      // For example, TinnitusGuide gives
      // "String.PrintFunctionsConfiguration.Reports.TinnitusGuide.Title", because the enum is
      // formatted by its name. The invariant culture keeps the key independent of the UI language.
      string headerKey = string.Format(CultureInfo.InvariantCulture, "String.PrintFunctionsConfiguration.Reports.{0}.Title", reportId);
      switch (reportId)
      {
        case PrintoutId.AutoFitReport:
          // The session id is read now, so each task is tied to the session that was current when
          // it was created.
          PdfGenerationTask autofitTask = new AutofitGenerationTask(pdfGenerator, fittingSupport.Value.SessionId, autoFitManager) { BookmarkKey = headerKey };
          return autofitTask;
        case PrintoutId.SpeechmappingReport:
          PdfGenerationTask speechTask = new SpeechmappingGenerationTask(pdfGenerator, fittingSupport.Value.SessionId, autoFitManager) { BookmarkKey = headerKey };
          return speechTask;
        case PrintoutId.VeriFitReport:
          PdfGenerationTask verifitTask = new VerifitGenerationTask(pdfGenerator, fittingSupport.Value.SessionId, clfsManager) { BookmarkKey = headerKey };
          return verifitTask;
        case PrintoutId.TinnitusGuide:
          PdfGenerationTask tinitustask = new TinitusGenerationTask(pdfGenerator, fittingSupport.Value.SessionId, tinnitusSupport) { BookmarkKey = headerKey };
          return tinitustask;
        case PrintoutId.ClientReportTransferSettings:
          PdfGenerationTask tranferTask = new TransferSettingsGenerationTask(pdfGenerator, fittingSupport.Value.SessionId, transferSettingsReportDataStorage) { BookmarkKey = headerKey };
          return tranferTask;
        default:
          // Reports without a session-specific rule get a plain task that uses the enum name as
          // its id.
          return new PdfGenerationTask(pdfGenerator, reportId.ToString()) { BookmarkKey = headerKey };
      }
    }
  }
}
