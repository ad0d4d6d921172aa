/*
 * Registers three pediatric preference panels in "PreferencePanelRegion". Each panel is registered
 * under its own name. Subclasses supply ShowComment, and the factory callback copies it into the
 * navigator and deep neural network view models each time one is created.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ConfigurePediatricsPreferences
{
  public abstract class ConfigurePediatricsPreferencesModule : Module
  {
    protected ConfigurePediatricsPreferencesModule(IModuleSupport moduleSupport) : base(moduleSupport)
    {
    }

    protected abstract bool ShowComment { get; }

    public override void Initialize()
    {
      RegisterViewFactory<PediatricGeneralSettingsPreferencesView, PediatricGeneralSettingsPreferencesViewModel>("PediatricGeneralSettingsPreferencesView", "PreferencePanelRegion");
      RegisterViewFactory<PediatricOpenSoundNavigatorPreferencesView, PediatricOpenSoundNavigatorPreferencesViewModel>("PediatricOpenSoundNavigatorPreferencesView", "PreferencePanelRegion", vm => vm.ShowComment = ShowComment);
      // This reuses the navigator view class but pairs it with a different view model, so both
      // panels share one layout and differ only in their data.
      RegisterViewFactory<PediatricOpenSoundNavigatorPreferencesView, PediatricDeepNeuralNetworkPreferencesViewModel>("PediatricDeepNeuralNetworkPreferencesView", "PreferencePanelRegion", vm => vm.ShowComment = ShowComment);
    }
  }
}
