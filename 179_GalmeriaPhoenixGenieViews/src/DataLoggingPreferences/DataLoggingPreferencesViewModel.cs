/*
 * Backs the data logging panel, which is entirely driven by configuration. Its commands come from
 * the "DataLogging" section of the configuration file, and it names a help topic.
 */
using System;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.DataLoggingPreferences
{
  [Export(typeof(DataLoggingPreferencesViewModel))]
  public class DataLoggingPreferencesViewModel : ResettablePreferencePanelViewModel
  {
    [ImportingConstructor]
    public DataLoggingPreferencesViewModel(IViewModelSupport viewModelSupport, Lazy<IPreferenceManager> preferenceManager, Lazy<IPreferenceAssemblyRegistry> assemblyRegistry)
      : base(viewModelSupport, preferenceManager, assemblyRegistry)
    { }

    #region Contextual help
    public override string HelpId
    {
      get { return "Help.38_MenuPreferences_FittingDefaults_ActivityAnalyzer"; }
    }
    #endregion

    #region ResettablePreferencePanelViewModel
    protected override void AddCommands()
    {
      base.AddCommands();
      // Base commands come first, and the "DataLogging" configuration section adds to them.
      LoadPreferenceCommandsFromConfigurationFile("DataLogging");
    }
    #endregion
  }
}
