/*
 * Pairs a left and a right MTBalanceSideData, each built through an injected factory that is given
 * a StrictSide, and forwards Initialize, SubscribeToEvents and UnsubscribeFromEvents to both
 * sides, left first. It adds no logic of its own, so all per-side behaviour lives in
 * MTBalanceSideData.
 */
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews
{
    [Export(typeof(MTBalanceData), IsSingleton = false)]
    public class MTBalanceData : NotifyPropertyChanged
    {
        [ImportingConstructor]
        public MTBalanceData(MTBalanceSideData.Factory mtBalanceSideDataFactory)
        {
            // Both sides are created once here and exposed through get-only properties, so they
            // stay the same objects for the lifetime of this instance.
            this.Left = mtBalanceSideDataFactory(StrictSide.Left);
            this.Right = mtBalanceSideDataFactory(StrictSide.Right);
        }

        public MTBalanceSideData Left
        {
            get;
        }

        public MTBalanceSideData Right
        {
            get;
        }

        public void Initialize()
        {
            this.Left.Initialize();
            this.Right.Initialize();
        }

        public void SubscribeToEvents()
        {
            this.Left.SubscribeToEvents();
            this.Right.SubscribeToEvents();
        }

        public void UnsubscribeFromEvents()
        {
            this.Left.UnsubscribeFromEvents();
            this.Right.UnsubscribeFromEvents();
        }

        /// <summary>
        /// A Factory for <see cref="MTBalanceData"/>
        /// </summary>
        [ImportingFactory]
        public delegate MTBalanceData Factory();
    }
}
