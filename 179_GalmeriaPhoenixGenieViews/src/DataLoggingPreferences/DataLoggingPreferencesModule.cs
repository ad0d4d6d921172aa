/*
 * Registers the data logging panel in the preference panel region. The module is exported as a
 * singleton IPhoenixModule, so composition creates it without a subclass.
 */
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.DataLoggingPreferences
{
  [Export(typeof(IPhoenixModule), IsSingleton = true)]
  public class DataLoggingPreferencesModule : Module
  {
    [ImportingConstructor]
    public DataLoggingPreferencesModule(IModuleSupport moduleSupport)
      : base(moduleSupport)
    {
    }

    public override void Initialize()
    {
      // The view model gets no callback, so it needs no extra setup when it is created.
      RegisterViewFactory<DataLoggingPreferencesView, DataLoggingPreferencesViewModel>("DataLoggingPreferencesView", "PreferencePanelRegion");
    }
  }
}
