/*
 * Ties the shared grid resolution logic to the fitting gain grid by closing GridResolution over
 * FittingGridsResolutionSelectorFactory and passing it that factory and the condition catalog,
 * with a new instance for each import.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGrids
{
    [Export(typeof(IGridResolution<FittingGridsResolutionSelectorFactory>), IsSingleton = false)]
    public class FittingGridResolution : GridResolution<FittingGridsResolutionSelectorFactory>
    {
        [ImportingConstructor]
        public FittingGridResolution(
            Lazy<IFittingGridsResolutionSelectorFactory<FittingGridsResolutionSelectorFactory>> 
                gridsResolutionSelectorFactory,
            Lazy<IConditionCatalog> conditionCatalog)
            : base(gridsResolutionSelectorFactory, conditionCatalog)
        {
        }
    }
}
