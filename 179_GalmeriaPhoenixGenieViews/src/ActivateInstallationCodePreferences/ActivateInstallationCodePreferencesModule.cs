/*
 * When initialized, this module registers a factory that pairs the installation code activation
 * view with its view model in the preference panel region. The module is exported as one shared
 * instance, while its view model is exported as non-shared.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ActivateInstallationCodePreferences
{
  [Export(
      new Type[]
      {
        typeof (IPhoenixModule)
      }, 
      IsSingleton = true)]
  public class ActivateInstallationCodePreferencesModule : Module
  {
    [ImportingConstructor]
    public ActivateInstallationCodePreferencesModule(IModuleSupport moduleSupport)
      : base(moduleSupport)
    { }

    public override void Initialize()
    {
      // The registration key is the view type's name, and the target is the same panel region the
      // other preference modules use.
      RegisterViewFactory<ActivateInstallationCodePreferencesView, ActivateInstallationCodePreferencesViewModel>(nameof(ActivateInstallationCodePreferencesView), RegionNames.PreferencePanelRegion);
    }
  }
}
