/*
 * An abstract module for the default rationale panel. Subclasses supply two flags, and the factory
 * callback copies both into the view model each time it creates the panel.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.DefaultRationalePreferences
{
  public abstract class DefaultRationalePreferencesModule : Module
  {
    public DefaultRationalePreferencesModule(IModuleSupport moduleSupport) : base(moduleSupport)
    {
    }

    #region Overrides

    protected abstract bool HighPowerInstrumentsApplicable { get; }

    protected abstract bool ShowDefaultDefaultClientLanguageSection { get; }
    #endregion

    public override void Initialize()
    {
      // One callback sets both flags, so a new view model always gets the module's current values.
      RegisterViewFactory<DefaultRationalePreferencesView, DefaultRationalePreferencesViewModel>("DefaultRationalePreferencesView", "PreferencePanelRegion", vm=> {
        vm.HighPowerInstrumentsApplicable = HighPowerInstrumentsApplicable;
        vm.ShowDefaultDefaultClientLanguageSection = ShowDefaultDefaultClientLanguageSection;
      });
    }
  }
}
