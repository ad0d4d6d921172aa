/*
 * Registers the TV accessories screen as "TVAccessoriesView" in "MainRegion".
 * TVAccessoriesViewModel is paired with TVAccessoriesView when SettingsProfileEnabled is on and
 * with TVAccessoriesOldView otherwise.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.TVAccessories {
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class TVAccessoriesModule : Module {
        [ImportingConstructor]
        public TVAccessoriesModule(IModuleSupport moduleSupport)
            : base(moduleSupport) {
        }

        public override void Initialize() {
            // Only the view class differs between the branches; the name, region and view model
            // stay the same.
            if (IsFeatureEnabled(FeatureName.SettingsProfileEnabled))
                RegisterViewFactory<TVAccessoriesView, TVAccessoriesViewModel>("TVAccessoriesView", "MainRegion");
            else
                RegisterViewFactory<TVAccessoriesOldView, TVAccessoriesViewModel>("TVAccessoriesView", "MainRegion");
        }
    }
}
