/*
 * Registers two view factories in "ReusablePartRegion", named for the left and right side, which
 * share one view model type; each factory's callback configures its view model with the matching
 * side. A feature toggle decides which view class both factories use.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ReserveGain
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class ReserveGainModule : Module
    {
        [ImportingConstructor]
        public ReserveGainModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // The toggle is read once, when the module initializes, so changing it later does not
            // affect views that are already registered.
            if (IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.Genie22_26_VacLabel))
            {
                RegisterViewFactory<ReserveGainView, ReserveGainViewModel>("ReserveGainLeftView", "ReusablePartRegion", vm => vm.Configure(StrictSide.Left));
                RegisterViewFactory<ReserveGainView, ReserveGainViewModel>("ReserveGainRightView", "ReusablePartRegion", vm => vm.Configure(StrictSide.Right));
            }
            else
            {
                RegisterViewFactory<ReserveGainViewOld, ReserveGainViewModel>("ReserveGainLeftView", "ReusablePartRegion", vm => vm.Configure(StrictSide.Left));
                RegisterViewFactory<ReserveGainViewOld, ReserveGainViewModel>("ReserveGainRightView", "ReusablePartRegion", vm => vm.Configure(StrictSide.Right));
            }
        }
    }
}
