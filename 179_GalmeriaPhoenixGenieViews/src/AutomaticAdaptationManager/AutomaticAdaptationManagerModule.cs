/*
 * Registers the automatic adaptation manager view with the view model
 * AutomaticAdaptationManagerViewModel in "MainRegion" when the module initializes. A feature
 * toggle check picks which of two view classes is registered.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.AutomaticAdaptationManager
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class AutomaticAdaptationManagerModule : Module
    {
        [ImportingConstructor]
        public AutomaticAdaptationManagerModule(IModuleSupport moduleSupport)
          : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // Both branches use the same registration name and region, so a request for
            // "AutomaticAdaptationManagerView" gets whichever view the toggle chose. The toggle is
            // read once, when Initialize runs.
            if (this.IsFeatureEnabled(FeatureName.AdaptationHistory))
                this.RegisterViewFactory<AutomaticAdaptationManagerView, AutomaticAdaptationManagerViewModel>("AutomaticAdaptationManagerView", "MainRegion");
            else
                this.RegisterViewFactory<AutomaticAdaptationManagerOldView, AutomaticAdaptationManagerViewModel>("AutomaticAdaptationManagerView", "MainRegion");
        }
    }
}
