/*
 * Registers the data settings panel and picks its view by a feature toggle. The view model is the
 * same in both cases.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.DataSettingsPreferences
{
  [Export(typeof(IPhoenixModule), IsSingleton = true)]
  public class DataSettingsPreferencesModule : Module
  {
    [ImportingConstructor]
    public DataSettingsPreferencesModule(IModuleSupport moduleSupport) : base(moduleSupport)
    {
    }

    public override void Initialize()
    {
      // Both branches use the same registration name and view model, so anything that looks up
      // "DataSettingsPreferencesView" finds the panel whichever view is active.
      if(IsFeatureEnabled(FeatureName.HearingTestTab))
      {
        RegisterViewFactory<DataSettingsPreferencesView, DataSettingsPreferencesViewModel>("DataSettingsPreferencesView", "PreferencePanelRegion");
      }
      else
      {
        RegisterViewFactory<DataSettingsPreferencesOldView, DataSettingsPreferencesViewModel>("DataSettingsPreferencesView", "PreferencePanelRegion");
      }

    }
  }
}
