// using Galmeria.Phoenix.Sequencing;
using Galmeria.Phoenix.Application.ApplicationCore;
// using Galmeria.Phoenix.Application.Localization;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.Cros
{
    [Export(
        new[] { typeof(IPhoenixModule) },
        IsSingleton = true
    )]
    public class CrosModule : Module
    {
        // A new Sideable is built on every read. It names the left and right fitting graph views
        // that each CrosViewModel receives through Configure.
        protected Sideable<string> GraphViewNames => new Sideable<string>
        {
            Left = "FittingGraphLeftView",
            Right = "FittingGraphRightView"
        };

        [ImportingConstructor]
        public CrosModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }

        // Exactly one factory is registered under the name "CrosView" in "MainRegion". The feature
        // toggle picks only which view class is shown. Both choices get a CrosViewModel configured
        // with the same graph view names.
        public override void Initialize()
        {
            if (IsFeatureEnabled(FeatureName.NewStreamingAudioControlWindowsAndTriangleAudiogram))
            {
                RegisterViewFactory<CrosView, CrosViewModel>(
                    "CrosView",
                    "MainRegion",
                    vm => vm.Configure(GraphViewNames));
            }
            else
            {
                RegisterViewFactory<CrosOldView, CrosViewModel>(
                    "CrosView",
                    "MainRegion",
                    vm => vm.Configure(GraphViewNames));
            }
        }
    }
}
