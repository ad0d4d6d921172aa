/*
 * Registers two views for the fitting grid resolution selector, a full one and a small one, under
 * their own names in ReusablePartRegion. Both are backed by
 * FittingGridsResolutionSelectorViewModel, so each view gets its own non-singleton view model,
 * while all of them share the singleton factory.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FittingGrids
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class FittingGridsResolutionSelectorModule : Module
    {
        [ImportingConstructor]
        public FittingGridsResolutionSelectorModule(
            IModuleSupport moduleSupport) 
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            this.RegisterViewFactory<FittingGridsResolutionSelectorView, FittingGridsResolutionSelectorViewModel>
            (
                "FittingGridsResolutionSelectorView",
                "ReusablePartRegion"
            );
            this.RegisterViewFactory<FittingGridsResolutionSelectorSmallView, FittingGridsResolutionSelectorViewModel>
            (
                "FittingGridsResolutionSelectorSmallView",
                "ReusablePartRegion"
            );
        }
    }
}
