/*
 * When initialized, this module registers a factory that pairs the acoustics preferences view with
 * its view model. The factory places them in the preference panel region, and the module is
 * exported as one shared instance.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.AcousticsPreferences
{
  [Export(
      new Type[]
      {
        typeof (IPhoenixModule)
      }, 
      IsSingleton = true)]
  public class AcousticsPreferencesModule : Module
  {
    [ImportingConstructor]
    public AcousticsPreferencesModule(IModuleSupport moduleSupport)
      : base(moduleSupport)
    { }

    public override void Initialize()
    {
      // The view name used as the registration key is the view type's own name.
      this.RegisterViewFactory<AcousticsPreferencesView, AcousticsPreferencesViewModel>(nameof(AcousticsPreferencesView), RegionNames.PreferencePanelRegion);
    }
  }
}
