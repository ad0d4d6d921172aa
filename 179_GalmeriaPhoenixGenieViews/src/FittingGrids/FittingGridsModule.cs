/*
 * Registers the fitting grids view for the ReusablePartRegion, choosing the newer FittingGridsView
 * or the older FittingGridsViewOld by the MPO/compression-ratio feature toggle. Both choices use
 * FittingGridsViewModel under the same view name.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.GenieViews.FittingGrids
{
  [Export(typeof(IPhoenixModule), IsSingleton = true)]
  public class FittingGridsModule : Module
  {
    [ImportingConstructor]
    public FittingGridsModule(IModuleSupport moduleSupport)
      : base(moduleSupport)
    {
    }


    public override void Initialize()
    {
      if (IsFeatureEnabled(FeatureName.FittingGridsMPOCompressionRatio))
      {
        RegisterViewFactory<FittingGridsView, FittingGridsViewModel>("FittingGridsView", "ReusablePartRegion");
      }
      else
      {
        RegisterViewFactory<FittingGridsViewOld, FittingGridsViewModel>("FittingGridsView", "ReusablePartRegion");
      }
    }
  }
}
