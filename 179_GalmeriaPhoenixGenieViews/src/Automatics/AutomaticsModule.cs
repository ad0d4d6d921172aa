/*
 * Registers the Automatics screen as a singleton exported module. Initialize reads the
 * NewAutomaticsView feature toggle once and registers one of two view types, AutomaticsView or
 * AutomaticsOldView, under the name "AutomaticsView" in "MainRegion", always paired with
 * AutomaticsViewModel.
 */
namespace Galmeria.Phoenix.GenieViews.Automatics
{
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.FeatureToggles;

    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class AutomaticsModule : Module
    {
        [ImportingConstructor]
        public AutomaticsModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            bool newAutomaticsView = IsFeatureEnabled(FeatureName.NewAutomaticsView);
            // Both branches use the same view name, region and view model, so code that looks up
            // "AutomaticsView" does not need to know which view type the toggle selected.
            if (newAutomaticsView)
            {
                RegisterViewFactory<AutomaticsView, AutomaticsViewModel>("AutomaticsView", "MainRegion");
            }
            else
            {
                RegisterViewFactory<AutomaticsOldView, AutomaticsViewModel>("AutomaticsView", "MainRegion");
            }
        }
    }
}
