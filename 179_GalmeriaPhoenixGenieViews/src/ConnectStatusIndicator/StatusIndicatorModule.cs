/*
 * Registers the connect status indicator views for the left and right side in the
 * ReusablePartRegion, choosing between the current and the old view and view model pair by a
 * feature toggle.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.GenieViews.ConnectStatusIndicator;

[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class StatusIndicatorModule : Module
{
    [ImportingConstructor]
    public StatusIndicatorModule(IModuleSupport moduleSupport)
        : base(moduleSupport)
    {
    }

    public override void Initialize()
    {
        // The toggle decides which pair is registered; both branches use the same view names and
        // region.
        if (this.IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.SimplifyHeadsetStatus))
        {
            // The callback sets Side on each new view model, and that side drives all of its
            // status lookups.
            RegisterViewFactory<ConnectStatusIndicatorView, ConnectStatusIndicatorViewModel>(
                "ConnectStatusIndicatorLeftView",
                "ReusablePartRegion",
                viewModel => viewModel.Side = StrictSide.Left);
            RegisterViewFactory<ConnectStatusIndicatorView, ConnectStatusIndicatorViewModel>(
                "ConnectStatusIndicatorRightView",
                "ReusablePartRegion",
                viewModel => viewModel.Side = StrictSide.Right);
        }
        else
        {
            RegisterViewFactory<ConnectStatusIndicatorOldView, ConnectStatusIndicatorOldViewModel>(
                "ConnectStatusIndicatorLeftView",
                "ReusablePartRegion",
                viewModel => viewModel.Side = StrictSide.Left);
            RegisterViewFactory<ConnectStatusIndicatorOldView, ConnectStatusIndicatorOldViewModel>(
                "ConnectStatusIndicatorRightView",
                "ReusablePartRegion",
                viewModel => viewModel.Side = StrictSide.Right);
        }
    }
}
