/*
 * Registers the measurement modules preferences panel with the module system: once built from the
 * module support, Initialize registers a factory that pairs the view with its view model under a
 * view name and the preference panel region.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.MeasurementModulesPreferences
{
    [Export(typeof(Application.ApplicationCore.IPhoenixModule), IsSingleton = true)]
    public class MeasurementModulesPreferencesModule : Module
    {
        [ImportingConstructor]
        public MeasurementModulesPreferencesModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        { 
        }

        public override void Initialize()
        {
            this.RegisterViewFactory<MeasurementModulesPreferencesView, MeasurementModulesPreferencesViewModel>(
                "MeasurementModulesPreferencesView", "PreferencePanelRegion");
        }
    }
}
