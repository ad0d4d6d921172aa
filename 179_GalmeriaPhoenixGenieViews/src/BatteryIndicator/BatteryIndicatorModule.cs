/*
 * Registers four battery indicator views in the reusable part region, one for each pairing of side
 * (left, right) and size (small, large). The new-layout toggle picks the new or old view class,
 * but names, region and view-model setup are the same in both branches. Each factory gets a
 * callback that stamps the side and size onto the view model it has just built.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.BatteryIndicator;

[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class BatteryIndicatorModule : Module
{
    [ImportingConstructor]
    public BatteryIndicatorModule(IModuleSupport moduleSupport)
        : base(moduleSupport)
    {
    }

    public override void Initialize()
    {
        if (IsFeatureEnabled(FeatureName.NewApplicationLayout))
        {
            // Example: building "BatteryIndicatorLargeRightView" runs the callback with Right and
            // Large, and the small variants get Small.
            RegisterViewFactory<BatteryIndicatorView, BatteryIndicatorViewModel>("BatteryIndicatorLeftView", "ReusablePartRegion",
                viewModel => InitializeViewModel(viewModel, StrictSide.Left, IndicatorSize.Small));

            RegisterViewFactory<BatteryIndicatorView, BatteryIndicatorViewModel>("BatteryIndicatorRightView", "ReusablePartRegion",
                viewModel => InitializeViewModel(viewModel, StrictSide.Right, IndicatorSize.Small));

            RegisterViewFactory<BatteryIndicatorView, BatteryIndicatorViewModel>("BatteryIndicatorLargeLeftView", "ReusablePartRegion",
                viewModel => InitializeViewModel(viewModel, StrictSide.Left, IndicatorSize.Large));

            RegisterViewFactory<BatteryIndicatorView, BatteryIndicatorViewModel>("BatteryIndicatorLargeRightView", "ReusablePartRegion",
                viewModel => InitializeViewModel(viewModel, StrictSide.Right, IndicatorSize.Large));
        }
        else
        {
            // This branch registers the same four names as the other branch, so callers resolve a
            // view by name without knowing which layout is active.
            RegisterViewFactory<BatteryIndicatorOldView, BatteryIndicatorViewModel>("BatteryIndicatorLeftView", "ReusablePartRegion",
                viewModel => InitializeViewModel(viewModel, StrictSide.Left, IndicatorSize.Small));


            RegisterViewFactory<BatteryIndicatorOldView, BatteryIndicatorViewModel>("BatteryIndicatorRightView", "ReusablePartRegion",
                viewModel => InitializeViewModel(viewModel, StrictSide.Right, IndicatorSize.Small));


            RegisterViewFactory<BatteryIndicatorOldView, BatteryIndicatorViewModel>("BatteryIndicatorLargeLeftView", "ReusablePartRegion",
                viewModel => InitializeViewModel(viewModel, StrictSide.Left, IndicatorSize.Large));


            RegisterViewFactory<BatteryIndicatorOldView, BatteryIndicatorViewModel>("BatteryIndicatorLargeRightView", "ReusablePartRegion",
                viewModel => InitializeViewModel(viewModel, StrictSide.Right, IndicatorSize.Large));
        }
    }

    /// <summary>
    /// Side goes into Data, where the view model's connection handler reads it to decide which
    /// side's connection to show. Size is set on the view model itself.
    /// </summary>
    private void InitializeViewModel(BatteryIndicatorViewModel viewModel, StrictSide side, IndicatorSize size)
    {
        viewModel.Data.Side = side;
        viewModel.Size = size;
    }
}
