/*
 * Builds the default rationale panel from live data instead of a configuration file. AddCommands
 * asks the business-logic preference manager for the active session's fitting defaults. It turns
 * the adult, adult SPUP and child rationale lists into sorted single-choice elements, adds a
 * language element from the clinical data manager's ISO codes, and loads commands from that
 * layout. The language subcommands are then sorted again, both there and after a factory reset.
 * Two header items show localized labels only when high-power instruments apply.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
// using Galmeria.Phoenix.BusinessLogic.InstrumentSelection;
using Galmeria.Phoenix.BusinessLogic.PreferenceManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.DefaultRationalePreferences
{
  [Export(typeof(DefaultRationalePreferencesViewModel))]
  public class DefaultRationalePreferencesViewModel : ResettablePreferencePanelViewModel
  {
    /// <summary>
    /// This is the business-logic preference manager, kept apart from the UI preference manager
    /// passed to the base. It supplies the rationale sets.
    /// </summary>
    private readonly Lazy<BusinessLogic.PreferenceManager.IPreferenceManager> blPreferenceManager;
    private readonly Lazy<ISortingService> sortingService;
    private readonly Lazy<IClinicalDataManager> clinicalDataManager;

    [ImportingConstructor]
    public DefaultRationalePreferencesViewModel(IViewModelSupport viewModelSupport, Lazy<CommonUI.Preferences.IPreferenceManager> preferenceManager, Lazy<BusinessLogic.PreferenceManager.IPreferenceManager> blPreferenceManager, Lazy<ISortingService> sortingService, Lazy<IClinicalDataManager> clinicalDataManager, Lazy<IPreferenceAssemblyRegistry> assemblyRegistry) : base(viewModelSupport, preferenceManager, assemblyRegistry)
    {
      this.blPreferenceManager = blPreferenceManager;
      this.sortingService = sortingService;
      this.clinicalDataManager = clinicalDataManager;
      // The headers are created here so they exist before Initialize attaches their label
      // delegates.
      RegularInstrumentsHeader = new UIDataItem(viewModelSupport.EventAggregator);
      AllInstrumentsHeader = new UIDataItem(viewModelSupport.EventAggregator);
    }

    public bool HighPowerInstrumentsApplicable
    {
        get { return GetBackingValue<bool>(); }
        set { SetBackingValue(value); }
    }

    public bool ShowDefaultDefaultClientLanguageSection
    {
        get { return GetBackingValue<bool>(); }
        set { SetBackingValue(value); }
    }

    public override void Initialize()
    {
      base.Initialize();

      // The delegates read HighPowerInstrumentsApplicable when a label is refreshed, not when they
      // are attached.
      RegularInstrumentsHeader.SetResourceLabelDelegate(RefreshRegularInstrumentsHeader);
      AllInstrumentsHeader.SetResourceLabelDelegate(RefreshAllInstrumentsHeader);
    }

    public UIDataItem RegularInstrumentsHeader { get; }

    public UIDataItem AllInstrumentsHeader { get; }

    protected override void AddCommands()
    {
      base.AddCommands();
      // This format is set before the layout is loaded so it applies to the commands built from
      // it.
      CommandLabelKeyFormat = "String.Common.Rationale.{3}";
      var activeFittingSessionId = ActiveFittingSessionId;

      // The rationale lists depend on the active fitting session, so they are read whenever
      // commands are added.
      var preferences = blPreferenceManager.Value.GetFittingDefaultPreferences(activeFittingSessionId);

      var preferenceLayout = new PreferenceLayout { Category = "DefaultRationale" };

      // Options follow the order from the "ProgramManager.Rationales" sort, not the source order.
      // The same pattern repeats for AdultSPUP and Child.
      var adultRationales = SortRationales(preferences.DefaultRationaleSet.AdultAvailableRationales);
      // Each element takes a single string value, so one rationale is chosen per group.
      var adultElement = new PreferenceElement { Id = "Adult", ElementType = "String", SelectionMode = System.Windows.Controls.SelectionMode.Single };
      foreach (var rationale in adultRationales)
      {
        adultElement.Options.Add(new PreferenceOption { Id = rationale });
      }
      preferenceLayout.Elements.Add(adultElement);
      

      var adultSPUPRationales = SortRationales(preferences.DefaultRationaleSet.AdultSPUPAvailableRationales);
      var adultSPUPElement = new PreferenceElement { Id = "AdultSPUP", ElementType = "String", SelectionMode = System.Windows.Controls.SelectionMode.Single };
      foreach (var rationale in adultSPUPRationales)
      {
        adultSPUPElement.Options.Add(new PreferenceOption { Id = rationale });
      }
      preferenceLayout.Elements.Add(adultSPUPElement);
      

      var childRationales = SortRationales(preferences.DefaultRationaleSet.ChildAvailableRationales);
      var childElement = new PreferenceElement { Id = "Child", ElementType = "String", SelectionMode = System.Windows.Controls.SelectionMode.Single };
      foreach (var rationale in childRationales)
      {
        childElement.Options.Add(new PreferenceOption { Id = rationale });
      }
      preferenceLayout.Elements.Add(childElement);
      

      // Language uses the same single-choice element as the rationale groups.
      var languageElement = new PreferenceElement { Id = "Language", ElementType = "String", SelectionMode = System.Windows.Controls.SelectionMode.Single };
      var languages = clinicalDataManager.Value.GetIsoLanguageCodes(ActiveFittingSessionId);
      foreach (var language in languages)
      {
        // The label key is derived from the code. For example, "en" gives
        // "String.LanguageCode.en".
        languageElement.Options.Add(new PreferenceOption { Id = language, LabelKey = "String.LanguageCode." + language });
      }
      preferenceLayout.Elements.Add(languageElement);

      // Commands are keyed by element Id, which SortLanguageCommands relies on when it looks up
      // "Language".
      LoadPreferenceCommandsFromLayout(preferenceLayout);

      // Sorting has to come after loading because it reorders commands that exist only once the
      // layout is loaded.
      SortLanguageCommands();
    }

    public override string HelpId
    {
      get { return "Help.37_MenuPreferences_FittingDefaults_Rationale"; }
    }

    public override void ResetToFactoryDefault()
    {
      base.ResetToFactoryDefault();

      // The language subcommands are sorted again after the base reset, so they end in the same
      // order as after AddCommands.
      SortLanguageCommands();
    }

    [LanguageChangeAware]
    private void SortLanguageCommands()
    {
      // The first pass orders by the language sort with Id and Label. The second pass,
      // "NoneFirst", is applied to that result.
      var languageCommands = sortingService.Value.Sort("PersonalData.Languages", PreferenceCommands["Language"].Subcommands, item => item.Id, item => item.Label);
      languageCommands = sortingService.Value.Sort("PersonalData.Languages.NoneFirst", languageCommands, item => item.Id, item => item.Label);
      // The existing subcommand collection is refilled in the new order, not replaced.
      PreferenceCommands["Language"].Subcommands.Reset(languageCommands);
    }

    private IEnumerable<string> SortRationales(IEnumerable<string> rationales)
    {
      // The rationale string serves as its own sort key.
      return sortingService.Value.Sort("ProgramManager.Rationales", rationales, rationale => rationale);
    }

    private string RefreshRegularInstrumentsHeader()
    {
      // The header is blank when high-power instruments don't apply.
      if (!HighPowerInstrumentsApplicable)
      {
        return string.Empty;
      }

      return GetLocalizedString("String.Preferences.DefaultRationale.Category.Regular");
    }

    private string RefreshAllInstrumentsHeader()
    {
      // This uses the same rule as the regular header, so both headers are blank together or
      // labelled together.
      if (!HighPowerInstrumentsApplicable)
      {
        return string.Empty;
      }

      return GetLocalizedString("String.Preferences.DefaultRationale.Category.All");
    }
  }
}
