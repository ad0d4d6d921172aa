/*
 * Backs a print dialog in which the user ticks patient and clinical reports, picks report
 * languages and a title-page template, and then previews, saves, emails or prints one merged PDF.
 * Report trees are built from a loaded ReportConfiguration document, and each printout id gets its
 * own PdfGenerationTask in generationTasks. UpdateReportSelection is the central step: after any
 * checkbox, option, language or template change, it walks the command trees and rebuilds the
 * merged task's SourceDocs. Initialize loads saved defaults and applies the client's language,
 * Close writes the defaults back, and Noah events stay disabled from Initialize until
 * CleanupAfterClosing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows.Input;

using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.FileFormat;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.PrintFunctionsConfiguration.ReportPreview;
using Galmeria.Phoenix.GenieViews.Support.Events;

namespace Galmeria.Phoenix.GenieViews.PrintFunctionsConfiguration
{
  /// <summary>
  /// View-model for <see cref="PrintFunctionsConfigurationView"/>
  /// </summary>
  [Export(new[] { typeof(PrintFunctionsConfigurationViewModel) }, IsSingleton = false)]
  public class PrintFunctionsConfigurationViewModel : PhoenixViewModelBase, ILoggable
  {
    // Clinic and patient report groups are built in AddReportHierarchyCommands; each group's
    // action ticks or unticks all of its enabled children.
    public HierarchicalUICommand ClinicReports { get; private set; }
    // Each language menu holds one subcommand per available locale; selecting one sets Locale on
    // every task in the matching id list.
    public HierarchicalUICommand ClinicLanguages { get; private set; }
    public HierarchicalUICommand PatientReports { get; private set; }
    public HierarchicalUICommand PatientLanguages { get; private set; }
    public IUICommand CancelCommand
    {
      get { return GetBackingValue<UICommand>(nameof(CancelCommand)); }
      set { SetBackingValue(value, nameof(CancelCommand)); }
    }

    // Null when no logger was injected, because the constructor parameter is optional and defaults
    // to null.
    public ILogging Logging => logging?.Value;

    // Holds the inner checkable commands of single and multi-option reports, which the preference
    // manager persists and restores as the saved selection.
    private readonly List<UICommand> reportsToSave = new List<UICommand>();
    // The merged document behind Preview All, Save, Email and Print; its SourceDocs is replaced on
    // every UpdateReportSelection.
    private readonly ReportMergingTask generationTask = new ReportMergingTask();
    // Ids whose tasks follow the clinical language; the list is filled only after the language
    // commands have captured it (see SetLanguageSubcommands).
    private readonly List<PrintoutId> clinicReports = new List<PrintoutId>();
    private readonly List<PrintoutId> patientReports = new List<PrintoutId>();
    // One generation task per printout id, shared by the single-report previews and the merged
    // document, so a Locale or Parameter set here affects both.
    private readonly Dictionary<PrintoutId, PdfGenerationTask> generationTasks = new Dictionary<PrintoutId, PdfGenerationTask>();

    public UICollection<IUICommand> TitlePage { get; } = new UICollection<IUICommand>();
    public Dictionary<PrintoutId, ICommand> PreviewCommands { get; } = new Dictionary<PrintoutId, ICommand>();

    private readonly Lazy<IPrintTemplateStorageSupport> printTemplateStorageSupport;
    private readonly Lazy<IUiResourceManager> uiResourceManager;
    private readonly Lazy<IConfirmationService> confirmationService;
    private readonly Lazy<IUsageLogger> usageLogger;
    private readonly Lazy<IConfigurationManagerSupport> configurationManagerSupport;
    private readonly Lazy<IPdfTaskGenerator> pdfTaskGenerator;
    private readonly Lazy<IFittingSupport> fittingSupport;
    private readonly Lazy<IClinicalDataManager> clinicalDataManager;
    private readonly Lazy<ILogging<PrintFunctionsConfigurationViewModel>> logging;

    private readonly ReportConfigurationPreferenceManager vmPreferenceManager;
    private readonly PdfCommands pdfCommands;

    private IUICommand previouslySelectedTitlePageTemplate;
    private HierarchicalAssistingUICommand titlePageLayout;
    private HierarchicalUICommand titlePageList;
    // Guards the Lock and Unlock methods so each Disable or Enable event is published only once
    // per state change.
    private bool noahEventsLocked = false;
    // Set only by AddNewTemplate, so that PrintTemplateEditionCompletedEvent raised by edits
    // started elsewhere is ignored.
    private bool addNewTemplateCommandInProgress = false;
    // The language from the client's profile, which overrides the saved patient language for this
    // session only.
    private string personalClientLanguageCode;
    // The patient language loaded from saved defaults, restored before saving when the session
    // override is still in place.
    private string configurationClientLanguageCode;

    private readonly bool isPrintReportRenovationEnabled;
    private readonly string previewGraphicKey;
    public override string HelpId => "Help.43_MenuGenie_Print";

    [ImportingConstructor]
    [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Dependency injection")]
    public PrintFunctionsConfigurationViewModel(
      Lazy<IPrintTemplateStorageSupport> printTemplateStorageSupport,
      Lazy<IUiResourceManager> uiResourceManager,
      Lazy<IFittingSupport> fittingSupport,
      Lazy<IPdfTaskGenerator> pdfTaskGenerator,
      Lazy<IConfirmationService> confirmationService,
      Lazy<IConfigurationManagerSupport> configurationManagerSupport,
      Lazy<IUsageLogger> usageLogger,
      Lazy<IClinicalDataManager> clinicalDataManager,
      Lazy<IPreferenceManager> preferenceManager,
      Lazy<IPrintoutFilePathProvider> printoutFilePathProvider,
      IViewModelSupport viewModelSupport,
      PdfCommands.Factory pdfCommandsFactory,
      PdfFileLogic.Factory pdfFileLogicFactory,
      [Instance(IsOptional = true)] Lazy<ILogging<PrintFunctionsConfigurationViewModel>> logging = null) : base(viewModelSupport)
    {
      this.logging = logging;
      this.printTemplateStorageSupport = printTemplateStorageSupport;
      this.uiResourceManager = uiResourceManager;
      this.pdfTaskGenerator = pdfTaskGenerator;
      this.confirmationService = confirmationService;
      this.usageLogger = usageLogger;
      this.configurationManagerSupport = configurationManagerSupport;
      this.fittingSupport = fittingSupport;
      this.clinicalDataManager = clinicalDataManager;
      // The preference manager both loads the defaults in Initialize and saves them in Close,
      // working on the same command objects built here.
      vmPreferenceManager = new ReportConfigurationPreferenceManager(preferenceManager);
      var logic = pdfFileLogicFactory("String.PrintFunctionsConfiguration", printoutFilePathProvider.Value);
      pdfCommands = pdfCommandsFactory(logic);
      isPrintReportRenovationEnabled = IsFeatureEnabled(FeatureName.PrintReportRenovation);
      // A null key leaves the preview buttons without an icon when the renovation feature is off.
      previewGraphicKey = isPrintReportRenovationEnabled ? "Icon.PrintReport.Preview" : null;
    }

    protected override void AddCommands()
    {
      // Language commands must exist before the report tree, because SetLanguageSubcommands
      // captures the clinicReports and patientReports lists by reference;
      // AddReportHierarchyCommands fills them later.
      AddLanguagesCommands();
      base.AddCommands();
      AddDialogWindowCommands();
      AddReportHierarchyCommands();
    }

    private void AddDialogWindowCommands()
    {
      // Preview All and the three PDF commands share GenerateReportsPossible, so they are enabled
      // together; UpdateReportSelection refreshes them after each change.
      Commands.Add(new UICommand(PreviewAll, GenerateReportsPossible) { Id = "PreviewAll", LabelKey = "String.PrintFunctionsConfiguration.Command.PreviewAll.Label" });
      // The delegate calls GeneratePdf each time it runs, so saving or emailing always renders the
      // current SourceDocs.
      Func<byte[]> generate = () => generationTask.GeneratePdf().PdfData;
      Commands.Add(pdfCommands.GetSavePdfCommand(generate, GenerateReportsPossible, LogAction(usageLogger.Value.ReportSavedToPdf)));
      Commands.Add(pdfCommands.GetEmailPdfCommand(generate, GenerateReportsPossible, LogAction(usageLogger.Value.ReportEmailCreated)));
      Commands.Add(pdfCommands.GetPrintPdfCommand(generationTask, PageOrientation.Portrait, GenerateReportsPossible, LogAction(usageLogger.Value.ReportPrinted), isPrintReportRenovationEnabled));

      // Evaluated once while the commands are built, so the preferences button does not follow
      // later changes of the condition.
      var isPreferencesButtonenabled = CanEditPreferences();
      // With the renovation layout, preferences and the save-selection toggle move to the
      // additional slots and Close is exposed through CancelCommand instead of the Commands list.
      if (isPrintReportRenovationEnabled)
      {
        Commands.Add(new UICommand(EditPreferences, () => isPreferencesButtonenabled) { Id = "AdditionalLeftCommand", LabelKey = "String.PrintFunctionsConfiguration.Command.EditPreferences.Label" });
        Commands.Add(new UICommand(vmPreferenceManager.ToggleSaveSelection, () => true) { Id = "AdditionalOption", LabelKey = "String.PrintFunctionsConfiguration.SaveReportSelection.Label", IsChecked = vmPreferenceManager.ShouldSaveSelection });
        CancelCommand = new UICommand(Close);
      }
      else
      {
        Commands.Add(new UICommand(Close) { Id = "Cancel", LabelKey = "String.PrintFunctionsConfiguration.Command.Close.Label" });
        Commands.Add(new UICommand(EditPreferences, () => isPreferencesButtonenabled) { Id = "EditPreferences", LabelKey = "String.PrintFunctionsConfiguration.Command.EditPreferences.Label" });
        Commands.Add(new UICommand(vmPreferenceManager.ToggleSaveSelection, () => true) { Id = IsFeatureEnabled(FeatureName.PrintReportRenovation) ? "AdditionalOption" : "SaveSelection", LabelKey = "String.PrintFunctionsConfiguration.SaveReportSelection.Label", IsChecked = vmPreferenceManager.ShouldSaveSelection });
      }
    }

    private bool CanEditPreferences()
    {
      return !EvaluateCondition("IsInQuickTools");
    }

    private Action LogAction(Action<UsageLoggerReportData[], string> logFunction)
    {
      var viewName = typeof(PrintFunctionsConfigurationView).FullName;
      // Report data is read from generationTask when the action runs, so the usage log records the
      // reports that were actually produced.
      return () => logFunction(generationTask.LogReportGeneration(uiResourceManager), viewName);
    }

    private void AddReportHierarchyCommands()
    {
      var definition = configurationManagerSupport.Value.LoadConfigurationDocument<ReportConfiguration>("ReportConfiguration", "CommonUI");
      // The title-page task is registered before the patient groups are built, so the next two
      // steps give it the patient bookmark header and patient language.
      generationTasks[PrintoutId.TitlePage] = pdfTaskGenerator.Value.CreateGenerationTask(PrintoutId.TitlePage);

      PatientReports = CreateReportGroup(definition.PatientReports);
      // At this point the dictionary holds only the title page and the patient tasks, so every
      // task present is tagged as a patient report.
      generationTasks.Values.ForEach(t => t.BookmarkHeaderKey = "String.PrintFunctionsConfiguration.Patient");
      patientReports.AddRange(generationTasks.Keys);
      ClinicReports = CreateReportGroup(definition.ClinicReports);
      // Only tasks added by the clinic group still have a null header; ids already listed for
      // patients are left out of clinicReports by Except.
      generationTasks.Values.Where(t => t.BookmarkHeaderKey == null).ForEach(t => t.BookmarkHeaderKey = "String.PrintFunctionsConfiguration.Clinical");
      clinicReports.AddRange(generationTasks.Keys.Except(patientReports));

      titlePageList = new HierarchicalUICommand(UpdateReportSelection)
      {
        LabelKey = "String.PrintFunctionsConfiguration.TitlePage"
      };
      // Templates are inserted before the create-template entry added next, which keeps that entry
      // last (OnPrintTemplateListChanged relies on this).
      LoadPrintTemplates(printTemplateStorageSupport.Value.InitializeOrLoadPrintTemplatesProperty());
      titlePageList.Subcommands.Add(new UICommand(AddNewTemplate) { LabelKey = "String.PrintFunctionsConfiguration.CreateTemplate" });
      titlePageList.Refresh();

      // The wrapper adds a preview button that is enabled only while the selected entry carries a
      // template id, which the create-template entry does not need.
      titlePageLayout = new HierarchicalAssistingUICommand(
        titlePageList,
        () => PreviewTitlePage((titlePageList.SelectedSubcommand as IPhoenixCommand)?.Id),
        () => (titlePageList.SelectedSubcommand as IPhoenixCommand)?.Id != null)
      {
        DescriptionKey = "String.PrintFunctionsConfiguration.ShowPreview",
        GraphicKey = previewGraphicKey
      };
      // Any title-page selection change also refreshes the wrapper, so its preview button state
      // follows the selection.
      titlePageList.RegisterAction(() => titlePageLayout.Refresh());
      TitlePage.Add(titlePageLayout);
    }

    private void AddLanguagesCommands()
    {
      ClinicLanguages = new HierarchicalUICommand
      {
        LabelKey = "String.PrintFunctionsConfiguration.Clinical.ChangeLanguage"
      };
      PatientLanguages = new HierarchicalUICommand
      {
        LabelKey = "String.PrintFunctionsConfiguration.Patient.ChangeLanguage"
      };
      SetLanguageSubcommands(ClinicLanguages, clinicReports);
      SetLanguageSubcommands(PatientLanguages, patientReports);

      // Defaults both language menus to the current UI locale; when no available locale matches,
      // nothing is selected.
      ClinicLanguages.SelectedSubcommand = ClinicLanguages.Subcommands.FirstOrDefault(c => (c as IPhoenixCommand)?.Id == uiResourceManager.Value.CurrentLocale?.Id);
      ClinicLanguages.Refresh();
      PatientLanguages.SelectedSubcommand = PatientLanguages.Subcommands.FirstOrDefault(c => (c as IPhoenixCommand)?.Id == uiResourceManager.Value.CurrentLocale?.Id);
      PatientLanguages.Refresh();
    }

    public override void Initialize()
    {
      base.Initialize();
      // Noah events stay disabled until CleanupAfterClosing unlocks them.
      LockNoahEvents();

      // Read before the defaults are loaded so that it can override the saved patient language
      // below.
      personalClientLanguageCode = clinicalDataManager.Value.GetBasicPersonalProfile(fittingSupport.Value.SessionId).LanguageCode;
      vmPreferenceManager.LoadConfigurationDefaults(titlePageList, reportsToSave, ClinicLanguages, PatientLanguages);
      // Remembered so that Close can restore it instead of persisting the client-specific
      // override.
      configurationClientLanguageCode = (PatientLanguages.SelectedSubcommand as IPhoenixCommand)?.Id;

      // When the client's language is not among the available locales, the saved patient language
      // is kept.
      var matchingClientLanguageCommand = PatientLanguages.Subcommands.FirstOrDefault(x => (x as IPhoenixCommand)?.Id == personalClientLanguageCode);
      if (matchingClientLanguageCommand != null)
      {
        PatientLanguages.SelectedSubcommand = matchingClientLanguageCommand;
      }

      // Call the listeners and check default selected items (Saved in the Configuration Parameter)
      PatientLanguages?.SelectedSubcommand?.Execute(null);
      // Executing the selected language commands pushes Locale into every task of both id lists
      // before the first selection is built.
      ClinicLanguages?.SelectedSubcommand?.Execute(null);
      UpdateReportSelection();
    }

    [SuppressMessage("Style", "IDE0039:Use local function", Justification = "Closure")]
    private void SetLanguageSubcommands(HierarchicalUICommand command, List<PrintoutId> tasksToUbdate)
    {
      // Adds one subcommand per available locale; the locale id is both the command Id and part of
      // the label key.
      foreach (var availableLocale in uiResourceManager.Value.AvailableLocales)
      {
        // The local function captures this iteration's locale and the passed list reference, so
        // ids added to the list later still receive the language.
        void LanguageCommand() => LanguageSelectionChanged(command, availableLocale.Id, tasksToUbdate);
        var languageSelection = new UICommand(LanguageCommand, () => true)
        {
          Id = availableLocale.Id,
          LabelKey = "String.Preferences.Language." + availableLocale.Id + ".Description",
        };
        command.Subcommands.Add(languageSelection);
        languageSelection.Refresh();
      }
    }

    private void EditPreferences()
    {
      // Failures opening the preferences panel are logged and then shown to the user rather than
      // propagated.
      try
      {
        ((ICommand)GetCommand("OpenPreferencePanel")).Execute("PrintPreferencesView");
        usageLogger.Value.PrintDialogPreferencesOpened();
      }
      catch (Exception ex)
      {
        this.Log().Error($"Couldn't open preferences window", ex);
        ShowException(ex, "EditPreferencesError");
      }
    }

    private void Close()
    {
      // When the patient language is still the client's own, the saved configuration language is
      // restored so the override is not saved as a default. First throws if no subcommand has the
      // required id.
      PatientLanguages.SelectedSubcommand = (PatientLanguages.SelectedSubcommand as IPhoenixCommand)?.Id == personalClientLanguageCode
                                          ? PatientLanguages.Subcommands.First(x => (x as IPhoenixCommand)?.Id == configurationClientLanguageCode)
                                          : PatientLanguages.Subcommands.First(x => (x as IPhoenixCommand)?.Id == (PatientLanguages.SelectedSubcommand as IPhoenixCommand)?.Id);
      // Saving happens before DialogResult is set, so the defaults reflect the state at the moment
      // of closing.
      vmPreferenceManager.SaveConfigurationDefaults(titlePageList, reportsToSave, ClinicLanguages, PatientLanguages);
      DialogResult = false;
    }

    private void ShowException(Exception e, string contentFormatKey)
    {
      // A single Ok button whose action does nothing; the text is formatted with the exception
      // message from a key built from contentFormatKey.
      confirmationService.Value.RequestConfirmation(
        new Dictionary<string, Action> { { "Ok", () => { } } },
        () => GetLocalizedString("String.PrintFunctionsConfiguration.Error.Title"),
        () => string.Format(CultureInfo.InvariantCulture, GetLocalizedString($"String.PrintFunctionsConfiguration.{contentFormatKey}.Format(ErrorMessage)"), e.Message));
    }
    public override void CleanupAfterClosing()
    {
      // Unlocks only if Initialize locked, because of the noahEventsLocked guard.
      UnlockNoahEvents();
      base.CleanupAfterClosing();
    }

    protected override void SubscribeToEvents()
    {
      base.SubscribeToEvents();
      SubscribeToEvent<PrintTemplateListChangedEvent>(OnPrintTemplateListChanged);
      SubscribeToEvent<PrintTemplateEditionCompletedEvent>(OnPrintTemplateEditionCompleted);
    }

    protected override void UnsubscribeFromEvents()
    {
      // Unsubscribes in reverse of SubscribeToEvents, before the base class tears down its own
      // subscriptions.
      UnsubscribeFromEvent<PrintTemplateListChangedEvent>(OnPrintTemplateListChanged);
      UnsubscribeFromEvent<PrintTemplateEditionCompletedEvent>(OnPrintTemplateEditionCompleted);
      base.UnsubscribeFromEvents();
    }

    private void OnPrintTemplateListChanged(PrintTemplateListChangedEvent obj)
    {
      // Reloaded first so the list is rebuilt from current storage rather than from the existing
      // entries.
      var availableTemplates = printTemplateStorageSupport.Value.InitializeOrLoadPrintTemplatesProperty();

      // Captured before the entries are removed so that the same template can be reselected after
      // the rebuild.
      var currentTemplateId = (titlePageList.SelectedSubcommand as IPhoenixCommand)?.Id;
      // Removes every entry except the last one, which is the create-template command.
      while (titlePageList.Subcommands.Count > 1)
      {
        titlePageList.Subcommands.RemoveAt(0);
      }

      LoadPrintTemplates(availableTemplates);

      // Keeps the previous template if it still exists; otherwise, when at least one template
      // remains besides the create entry, the first template is chosen.
      var titlePageCommand = titlePageList.Subcommands.FirstOrDefault(sc => string.CompareOrdinal((sc as IPhoenixCommand)?.Id, currentTemplateId) == 0);
      if (titlePageCommand == null && titlePageList.Subcommands.Count > 1)
      {
        titlePageCommand = titlePageList.Subcommands.FirstOrDefault();
      }

      titlePageList.SelectedSubcommand = titlePageCommand;
      // Title page stays ticked only while the selection carries a template id, so an empty or
      // id-less selection does not block generation.
      titlePageList.IsChecked &= (titlePageList.SelectedSubcommand as IPhoenixCommand)?.Id != null;
      UpdateReportSelection();
    }

    private void OnPrintTemplateEditionCompleted(PrintTemplateEditionCompletedEvent editionCompletedEvent)
    {
      if (!addNewTemplateCommandInProgress)
      {
        return;
      }

      // After a save, the new template is selected and the title page is ticked; after a cancel,
      // the selection from before AddNewTemplate is restored.
      titlePageList.SelectedSubcommand = editionCompletedEvent.ChangesSaved ? titlePageList.Subcommands.FirstOrDefault(x => string.CompareOrdinal((x as IPhoenixCommand)?.Id, editionCompletedEvent.TemplateId) == 0) : previouslySelectedTitlePageTemplate;
      titlePageList.IsChecked |= editionCompletedEvent.ChangesSaved;
      previouslySelectedTitlePageTemplate = null;
      addNewTemplateCommandInProgress = false;
      UpdateReportSelection();
    }

    private bool GenerateReportsPossible()
    {
      // The merged task's own availability comes first; with a ticked title page, a template id is
      // also required.
      if (!generationTask.IsAvailable())
      {
        return false;
      }

      if (titlePageList.IsChecked)
      {
        return (titlePageList.SelectedSubcommand as IPhoenixCommand)?.Id != null;
      }

      return true;
    }

    private void ToggleSelection(HierarchicalUICommand command)
    {
      // Disabled children are always unticked, even when the group is ticked; ToList iterates over
      // a snapshot of the subcommands.
      foreach (var reportCommand in command.Subcommands.ToList())
      {
        reportCommand.IsChecked = reportCommand.IsEnabled && command.IsChecked;
      }

      UpdateReportSelection();
    }

    private void UpdateReportSelection()
    {
      // Gathering also updates the tick state of nested groups as a side effect.
      var clinicalSelection = GatherReports(ClinicReports);
      var patientSelection = GatherReports(PatientReports);

      var selection = new List<IPdfGenerationTask>();
      // The title-page task is added only when it is ticked and a template id is selected, and it
      // is always placed first.
      if (titlePageList.IsChecked)
      {
        if (!string.IsNullOrEmpty((titlePageList.SelectedSubcommand as IPhoenixCommand)?.Id))
        {
          var task = generationTasks[PrintoutId.TitlePage];
          // The table of contents lists the selected patient reports, titled in the title-page
          // task's locale; Page is left at 0.
          task.Parameter = new TitlePageParameters
          {
            Template = printTemplateStorageSupport.Value.GetPrintTemplateById((titlePageList.SelectedSubcommand as IPhoenixCommand)?.Id),
            Contents = patientSelection.Select(rr => new TableOfContentsEntry { Title = GetLocalizedString(rr.BookmarkKey, task.Locale), Page = 0 }).ToList()
          };
          selection.Add(task);
        }
      }

      // Merge order is title page, patient reports, then clinical reports.
      selection.AddRange(patientSelection);
      selection.AddRange(clinicalSelection);
      generationTask.SourceDocs = selection;

      // Refreshes every dialog command so enable states from GenerateReportsPossible follow the
      // new selection.
      Commands.ForEach(c => c.Refresh());
    }

    private IEnumerable<PdfGenerationTask> GatherReports(HierarchicalUICommand group)
    {
      var result = new List<PdfGenerationTask>();
      foreach (var generic in group.Subcommands)
      {
        var command = generic as HierarchicalUICommand;
        // A nested group contributes its children; any other entry is handled as a single-item
        // list on its own.
        var subCommands = command?.Subcommands.ToList() ?? new List<IUICommand>
        {
          generic
        };
        if (subCommands.Count == 0)
        {
          continue;
        }

        // Only executable items count as active; a checked item counts only if it is also
        // executable.
        int numChecked = 0;
        int numActive = 0;
        foreach (var subcommand in subCommands)
        {
          var challenger = ExtractCommand(subcommand);
          if (challenger.CanExecute(null))
          {
            numActive++;
            if (challenger.IsChecked)
            {
              numChecked++;
            }
          }

          // For a multi-option report, the selected option's id names the task; an id that does
          // not parse as a PrintoutId adds nothing.
          if (challenger.IsChecked && challenger.CanExecute(null) && Enum.TryParse((((challenger as HierarchicalUICommand)?.SelectedSubcommand ?? challenger) as IPhoenixCommand)?.Id, out PrintoutId reportId))
          {
            result.Add(generationTasks[reportId]);
          }
        }

        // Null for entries that are not groups, in which case nothing is updated.
        UpdateRootCommandSelectionIfNeeded(command, numChecked, numActive);
      }

      return result;
    }

    private void LanguageSelectionChanged(HierarchicalUICommand source, string locale, List<PrintoutId> tasksToUpdate)
    {
      // Every id in the list gets the new locale, including tasks whose options were skipped as
      // unavailable, because they are still registered in generationTasks.
      tasksToUpdate.ForEach(cr => generationTasks[cr].Locale = locale);
      MultiSelectionCommandChanged(source, locale);
      // The TechnicalData label depends on the clinic language, so it is refreshed to re-run its
      // label delegate.
      reportsToSave.SingleOrDefault(c => c.Id == "TechnicalData")?.Refresh();
    }

    private void AssistedCommandChanged(HierarchicalAssistingUICommand source, string id)
    {
      MultiSelectionCommandChanged(source.AssistedCommand, id);
      source.Refresh();
    }

    private void MultiSelectionCommandChanged(HierarchicalUICommand source, string id)
    {
      // Selects by id, or clears the selection if none matches; either way the parent is ticked
      // and the selection is rebuilt.
      source.SelectedSubcommand = source.Subcommands.FirstOrDefault(sc => (sc as IPhoenixCommand)?.Id == id);
      source.IsChecked = true;
      UpdateReportSelection();
    }

    private void PreviewTitlePage(string templateId)
    {
      if (templateId != null)
      {
        var task = generationTasks[PrintoutId.TitlePage];
        // Previews with an empty table of contents; the shared task's Parameter is replaced again
        // on the next UpdateReportSelection.
        task.Parameter = new TitlePageParameters
        {
          Template = printTemplateStorageSupport.Value.GetPrintTemplateById(templateId),
          Contents = new List<TableOfContentsEntry>()
        };

        var parameters = new ReportPreviewParameters
        {
          GenerationTask = task
        };
        ExecuteCommand("OpenReportsPreviewDialog", parameters);
        LogPreview("Title Page");
      }
    }

    private void Preview(string idString)
    {
      // Ids that are not PrintoutId names open no preview.
      if (!Enum.TryParse(idString, out PrintoutId reportId))
      {
        return;
      }

      var parameters = new ReportPreviewParameters
      {
        GenerationTask = generationTasks[reportId]
      };
      ExecuteCommand("OpenReportsPreviewDialog", parameters);
      LogPreview("Preview");
    }

    private void PreviewAll()
    {
      // Previews the merged document with SingleReportMode off, unlike the single-report previews,
      // which leave it unset.
      var parameters = new ReportPreviewParameters
      {
        GenerationTask = generationTask,
        SingleReportMode = false
      };
      ExecuteCommand("OpenReportsPreviewDialog", parameters);
      LogPreview("Preview All");
    }

    private void LogPreview(string previewType)
    {
      // The preview type is appended to the view name so the three preview entry points log
      // separately.
      var viewName = $"{typeof(ReportPreviewView).FullName} ({previewType})";
      usageLogger.Value.DialogOpened(viewName, typeof(PrintFunctionsConfigurationView).FullName);
    }

    private HierarchicalUICommand CreateReportGroup(ReportGroupDefinition definition)
    {
      var result = new HierarchicalUICommand()
      {
        Id = definition.Id,
        LabelKey = BuildLabelKey(definition.Id),
        DescriptionKey = definition.DescriptionKey,
      };
      // Ticking the group propagates the tick to its enabled children through ToggleSelection.
      result.RegisterAction(() => ToggleSelection(result));

      // Recurses into nested groups; a continue inside the switch skips to the next report
      // definition.
      foreach (var report in definition.Configurations)
      {
        //Skip TransferSettingsReport if feature is disabled
        if (report.Id == "TransferSettingsReport" && !EvaluateCondition("IsTransferSettingsEnabled"))
        {
          continue;
        }

        switch (report)
        {
          case ReportGroupDefinition groupReport:
            result.Subcommands.Add(CreateReportGroup(groupReport));
            break;

          case SingleReportDefinition singleReport:
          {
            // Reports limited to another market are left out; CreateSingleReportOption also drops
            // reports whose option is not available.
            if (!IsOptionValid(singleReport))
            {
              continue;
            }
            var option = CreateSingleReportOption(singleReport);
            if (!option.Available)
            {
              continue;
            }
            result.Subcommands.Add(option);
            break;
          }

          case MultipleReportDefinition multipleReport:
            result.Subcommands.Add(CreateMultiReportOption(multipleReport));
            break;
        }
      }

      return result;
    }

    private string GetTechnicalDataLabelByClinicLanguage()
    {
      var selectedLanguage = (ClinicLanguages.SelectedSubcommand as IPhoenixCommand)?.Id;
      var technicalDataLabel = GetLocalizedString("String.PrintFunctionsConfiguration.TechnicalData.Label");

      // Only the language returned for TechnicalData (en-US) gets the plain label; any other
      // clinic language gets the formatted warning with both texts.
      if (selectedLanguage == GetLanguageCodeForSingleLanguagePrintoutFile(PrintoutId.TechnicalData.ToString()))
      {
        return technicalDataLabel;
      }

      var warningText = GetLocalizedString("String.PrintFunctionsConfiguration.TechnicalData.Label.Format(Label.Warning)");
      var availableInUsEnglishTxt = GetLocalizedString("String.PrintFunctionsConfiguration.TechnicalData.Label.AvailableInUsEnglishOnly");
      return string.Format(CultureInfo.CurrentCulture, warningText, technicalDataLabel, availableInUsEnglishTxt);
    }

    private UICommand CreateSingleReportOption(SingleReportDefinition definition)
    {
      var mainId = definition.PrintoutId.ToString();
      // The task is registered before availability is checked, so it stays in generationTasks even
      // when CreateReportGroup then skips the option.
      var task = pdfTaskGenerator.Value.CreateGenerationTask(definition.PrintoutId);
      generationTasks[definition.PrintoutId] = task;
      // Clicking the checkbox rebuilds the selection; executability and visibility come from the
      // task.
      var command = new UICommand(UpdateReportSelection, task.IsAvailable, task.IsVisible)
      {
        Id = mainId,
        LabelKey = BuildLabelKey(definition.Id),
      };
      if (definition.PrintoutId == PrintoutId.TechnicalData)
      {
        // The label is computed through a delegate, so LanguageSelectionChanged can refresh it
        // when the clinic language changes.
        command.SetResourceLabelDelegate(GetTechnicalDataLabelByClinicLanguage);
      }
      // The inner command is kept for saving; the wrapper returned below only adds a preview
      // button enabled while the command is executable and available.
      reportsToSave.Add(command);
      return new AssistingUICommand(
        command,
        () => Preview(mainId),
        () => command.CanExecute(null),
        () => command.Available)
      {
        DescriptionKey = "String.PrintFunctionsConfiguration.ShowPreview",
        GraphicKey = previewGraphicKey
      };
    }

    private UICommand CreateMultiReportOption(MultipleReportDefinition definition)
    {
      var options = new HierarchicalUICommand(UpdateReportSelection)
      {
        Id = definition.Id,
        LabelKey = BuildLabelKey(definition.Id),
      };
      // The option group itself is saved, so its selected option is persisted as part of the
      // selection.
      reportsToSave.Add(options);
      var assistingCommand = new HierarchicalAssistingUICommand(
        options,
        () => Preview(((IPhoenixCommand)options.SelectedSubcommand).Id),
        () => options.SelectedSubcommand != null)
      {
        DescriptionKey = "String.PrintFunctionsConfiguration.ShowPreview",
        GraphicKey = previewGraphicKey
      };
      foreach (var optionDefinition in definition.Options)
      {
        var id = optionDefinition.PrintoutId.ToString();
        var task = pdfTaskGenerator.Value.CreateGenerationTask(optionDefinition.PrintoutId);
        generationTasks[optionDefinition.PrintoutId] = task;
        // Choosing an option selects it, ticks the group and rebuilds the selection through
        // AssistedCommandChanged.
        options.Subcommands.Add(new UICommand(() => AssistedCommandChanged(assistingCommand, id), task.IsAvailable)
        {
          Id = id,
          LabelKey = BuildLabelKey(optionDefinition.Id),
          DescriptionKey = optionDefinition.DescriptionKey,
        });
      }

      // The first option is the default until saved preferences are applied in Initialize.
      options.SelectedSubcommand = options.Subcommands.FirstOrDefault();
      return assistingCommand;
    }

    private void AddNewTemplate()
    {
      // Both values are read in OnPrintTemplateEditionCompleted once the editor reports back.
      addNewTemplateCommandInProgress = true;
      // Kept so that a cancelled edit can restore the earlier title page.
      previouslySelectedTitlePageTemplate = titlePageList.SelectedSubcommand;
      usageLogger.Value.PrintDialogTitlePageTemplateAddNewAction();
      ((ICommand)GetCommand("EditTemplate")).Execute(null);
    }

    private void LoadPrintTemplates(IList<PrintTemplateDto> printTemplates)
    {
      // Inserting each template at index 0 in reverse order keeps storage order ahead of the
      // existing entries. Example: [A, B] with [Create] gives [B, Create], then [A, B, Create].
      foreach (var printTemplate in printTemplates.Reverse())
      {
        titlePageList.Subcommands.Insert(0, new UICommand(() => AssistedCommandChanged(titlePageLayout, printTemplate.Id), null)
        {
          Id = printTemplate.Id,
          Label = printTemplate.TemplateName
        });
      }
    }

    private bool IsOptionValid(SingleReportDefinition report)
    {
      // A null ValidMarket makes the report valid in every market.
      if (report.ValidMarket == null || report.ValidMarket == uiResourceManager.Value?.CurrentMarket?.Id)
      {
        return true;
      }

      return false;
    }

    private static string GetLanguageCodeForSingleLanguagePrintoutFile(string printoutId)
    {
      // Only TechnicalData has a fixed language; every other id returns null.
      if (printoutId == PrintoutId.TechnicalData.ToString())
      {
        return "en-US";
      }

      return null;
    }

    private string BuildLabelKey(string id)
    {
      // Example: id "PatientSummary" yields
      // "String.PrintFunctionsConfiguration.PatientSummary.Label".
      return string.Format(CultureInfo.InvariantCulture, "String.PrintFunctionsConfiguration.{0}.Label", id);
    }

    private void LockNoahEvents()
    {
      if (!noahEventsLocked)
      {
        PublishEvent(new NoahOfficeLockableEvent() { NoahEventAction = NoahEventAction.Disable });
        noahEventsLocked = true;
      }
    }

    private void UnlockNoahEvents()
    {
      if (noahEventsLocked)
      {
        PublishEvent(new NoahOfficeLockableEvent() { NoahEventAction = NoahEventAction.Enable });
        noahEventsLocked = false;
      }
    }

    private IUICommand ExtractCommand(IUICommand command)
    {
      // Unwraps the preview wrappers so that tick state and executability are read from the inner
      // command.
      if (command is AssistingUICommand target)
      {
        return target.AssistedCommand;
      }

      if (command is HierarchicalAssistingUICommand doubleTarget)
      {
        return doubleTarget.AssistedCommand;
      }

      return command;
    }

    private void UpdateRootCommandSelectionIfNeeded(HierarchicalUICommand rootCommand, int checkedSubCmds, int activeSubCmds) 
    { 
      if (rootCommand is null)
      {
        return;
      }

      if(isPrintReportRenovationEnabled)
      {
        UpdateRootCommandSelection(rootCommand, checkedSubCmds, activeSubCmds);
      }
      else
      {
        UpdateRootCommandSelectionOld(rootCommand, checkedSubCmds, activeSubCmds);
      }
    }

    private void UpdateRootCommandSelectionOld(HierarchicalUICommand rootCommand, int checkedSubCmds, int activeSubCmds)
    {
      // Legacy rule: the group is ticked only if at least one item is checked and all active items
      // are checked; 0 of 0 stays unticked.
      rootCommand.IsChecked = checkedSubCmds > 0 && checkedSubCmds == activeSubCmds;
    }

    private void UpdateRootCommandSelection(HierarchicalUICommand rootCommand, int checkedSubCmds, int activeSubCmds)
    {
      // Example: with 3 active items and 2 checked, the group is unticked and partially checked;
      // with 3 of 3 it is ticked and not partial; with 0 checked both flags are cleared.
      if (checkedSubCmds > 0)
      {
        rootCommand.IsChecked = checkedSubCmds == activeSubCmds;
        rootCommand.IsPartiallyChecked = checkedSubCmds < activeSubCmds;
      }
      else
      {
        rootCommand.IsChecked = false;
        rootCommand.IsPartiallyChecked = false;  
      }
    }
  }
}
