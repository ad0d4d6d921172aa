/*
 * Registers the DAI FM accessories screen under the name "DaiFmAccessoriesView" in MainRegion. It
 * uses the new view when the NewUxGenieApp feature is enabled and the old view otherwise. Both are
 * paired with the same DaiFmAccessoriesViewModel, so only the view type depends on the toggle.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.DaiFmAccessories
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class DaiFmAccessoriesModule : Module
    {
        [ImportingConstructor]
        public DaiFmAccessoriesModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            if (IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.NewUxGenieApp))
            {
                RegisterViewFactory<DaiFmAccessoriesView, DaiFmAccessoriesViewModel>(
            "DaiFmAccessoriesView",
            "MainRegion");
            }
            else
            {
                RegisterViewFactory<DaiFmAccessoriesOldView, DaiFmAccessoriesViewModel>(
            "DaiFmAccessoriesView",
            "MainRegion");
            }
        }
    }
}
