/*
 * Decides whether graph data exists for a side by whether the current selection has an instrument
 * on that side.
 */
using System;
using Galmeria.Phoenix.Composition;
using StrictSide = Galmeria.Phoenix.StrictSide;

namespace Galmeria.Phoenix.CommonUI.Support.FittingGraph
{
    [Export(typeof(HasInstrumentStrategy), IsSingleton = false)]
    public class HasInstrumentStrategy : ICanGetGraphDataStrategy
    {
        /// <summary>
        /// Resolved lazily, on the first CanGetGraphData call.
        /// </summary>
        private readonly Lazy<ISelectionSupport> selectionSupport;

        [ImportingConstructor]
        public HasInstrumentStrategy(Lazy<ISelectionSupport> selectionSupport)
        {
            this.selectionSupport = selectionSupport;
        }

        #region Implementation of ICanGetGraphDataStrategy

        public bool CanGetGraphData(StrictSide side) => selectionSupport.Value.HasInstrument(side);

        #endregion Implementation of ICanGetGraphDataStrategy

        [ImportingFactory]
        public delegate HasInstrumentStrategy Factory();
    }
}
