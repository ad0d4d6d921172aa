/*
 * Registers the bimodal screen in the main region when the module initializes, choosing the newer
 * or older view by a feature toggle; both branches pair the chosen view with the same view model
 * and name, so exactly one view is registered.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Bimodal
{
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Configuration.FeatureToggles;

    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class BimodalModule : Module
    {
        [ImportingConstructor]
        public BimodalModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            if (this.IsFeatureEnabled(FeatureName.SolaMod5))
            {
                this.RegisterViewFactory<BimodalView, BimodalViewModel>(
                "BimodalView",
                "MainRegion");
            }
            else
            {
                // This uses the same view name and region as the other branch, so callers that
                // navigate to "BimodalView" need not know which view was picked.
                this.RegisterViewFactory<BimodalOldView, BimodalViewModel>(
                "BimodalView",
                "MainRegion");
            }
        }
    }
}
