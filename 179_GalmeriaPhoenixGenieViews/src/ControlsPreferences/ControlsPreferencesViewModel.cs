/*
 * Backs the controls preferences panel. Its commands come from the "Controls" section of the
 * configuration file and are added after the base commands, and the panel names its own help
 * topic. IsFeedbackIndicatorAvailable is a plain property that the module's factory callback sets
 * when it creates the view model.
 */
using System;
// using Galmeria.Phoenix.BusinessLogic.InstrumentSelection;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ControlsPreferences
{
  [Export(typeof(ControlsPreferencesViewModel))]
  public class ControlsPreferencesViewModel : ResettablePreferencePanelViewModel
  {
    [ImportingConstructor]
    public ControlsPreferencesViewModel(IViewModelSupport viewModelSupport, Lazy<IPreferenceManager> preferenceManager, Lazy<IPreferenceAssemblyRegistry> assemblyRegistry)
      : base(viewModelSupport, preferenceManager, assemblyRegistry)
    {
    }

    #region ResettablePreferencePanelViewModel
    protected override void AddCommands()
    {
      base.AddCommands();
      // This must follow base.AddCommands so the configured commands are added on top of the base
      // set.
      LoadPreferenceCommandsFromConfigurationFile("Controls");
    }
    #endregion

    #region Contextual help

    public override string HelpId
    {
      get { return "Help.34_MenuPreferences_CustomizeSoftware_Controls"; }
    }

    #endregion

    /// <summary>
    /// Whether the Feedback Indicator is available on this software variant
    /// </summary>
    public bool IsFeedbackIndicatorAvailable { get; set; }
  }
}
