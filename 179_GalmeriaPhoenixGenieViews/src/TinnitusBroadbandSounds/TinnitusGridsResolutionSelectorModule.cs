/*
 * Registers a view factory that reuses FittingGridsResolutionSelectorView from the fitting grids
 * views together with the tinnitus-specific TinnitusGridsResolutionSelectorViewModel, under the
 * name "TinnitusGridsResolutionSelectorView" for "ReusablePartRegion"; the module is exported as a
 * singleton IPhoenixModule.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.CommonUI.Configuration;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.FittingGrids;

namespace Galmeria.Phoenix.GenieViews.TinnitusBroadbandSounds
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class TinnitusGridsResolutionSelectorModule : Module
    {
        [ImportingConstructor]
        public TinnitusGridsResolutionSelectorModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            RegisterViewFactory<FittingGridsResolutionSelectorView, TinnitusGridsResolutionSelectorViewModel>(
                "TinnitusGridsResolutionSelectorView",
                "ReusablePartRegion");
        }
    }
}
