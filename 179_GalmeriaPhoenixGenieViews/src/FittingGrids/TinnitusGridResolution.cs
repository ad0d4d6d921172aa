/*
 * Tinnitus counterpart of FittingGridResolution: it closes GridResolution over
 * TinnitusGridsResolutionSelectorFactory and passes it that factory and the condition catalog, so
 * the same resolution logic serves the tinnitus sound grids, with a new instance for each import.
 */
using System;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.GenieViews.TinnitusBroadbandSounds;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGrids
{
    [Export(typeof(IGridResolution<TinnitusGridsResolutionSelectorFactory>), IsSingleton = false)]
    public class TinnitusGridResolution : GridResolution<TinnitusGridsResolutionSelectorFactory>
    {
        [ImportingConstructor]
        public TinnitusGridResolution(
            Lazy<IFittingGridsResolutionSelectorFactory<TinnitusGridsResolutionSelectorFactory>> 
                gridsResolutionSelectorFactory,
            Lazy<IConditionCatalog> conditionCatalog)
            : base(gridsResolutionSelectorFactory, conditionCatalog)
        {
        }
    }
}
