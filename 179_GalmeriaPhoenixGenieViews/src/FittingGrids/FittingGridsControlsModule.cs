/*
 * Registers two views for the fitting-grid display toggles, a full one and a small one, each
 * paired with the same view-model type and placed in the region named "ReusablePartRegion".
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.FittingGrids
{
    [Export(new[] { typeof(IPhoenixModule) }, IsSingleton = true)]
    public class FittingGridsControlsModule : Module
    {
        [ImportingConstructor]
        public FittingGridsControlsModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // Both registrations name the same target region and view-model type, so the two views
            // differ only in their own view class.
            RegisterViewFactory<FittingGridsControlsView, FittingGridsControlsViewModel>("FittingGridsControlsView", "ReusablePartRegion");
            RegisterViewFactory<FittingGridsControlsSmallView, FittingGridsControlsViewModel>("FittingGridsControlsSmallView", "ReusablePartRegion");
        }
    }
}
