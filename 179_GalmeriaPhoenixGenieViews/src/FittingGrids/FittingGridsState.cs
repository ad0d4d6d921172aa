/*
 * Supplies per-instance state logic for the fitting grids, created through the Factory delegate;
 * it keeps the base binaural grid state behaviour and overrides only HCP grid state persistence,
 * as a no-op.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.FittingGrids
{
  [Export(typeof(FittingGridsState), IsSingleton = false)]
  public class FittingGridsState : TrimmerBasedBinauralGridStateLogic<FittingGridsResolutionSelectorFactory>
  {
    [ImportingConstructor]
    public FittingGridsState(Lazy<IEventAggregator> eventAggregator) : base(eventAggregator)
    {
    }

    public override void PersistHCPGridState()
    {
      // no hcp grid on this page
    }


    [ImportingFactory]
    public delegate FittingGridsState Factory();
  }
}
