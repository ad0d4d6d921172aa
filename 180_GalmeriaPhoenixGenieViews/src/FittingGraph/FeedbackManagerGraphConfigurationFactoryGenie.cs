using System;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    [Export(typeof(FeedbackManagerGraphConfigurationFactory), IsSingleton = true)]
    internal class FeedbackManagerGraphConfigurationFactoryGenie : FeedbackManagerGraphConfigurationFactory
    {
        /// <summary>
        /// The feedback graph is the insertion-gain graph (its title key below; GraphType holds no brand value).
        /// </summary>
        public override GraphType GraphTypeValue => GraphType.InsertionGain;

        [ImportingConstructor]
        public FeedbackManagerGraphConfigurationFactoryGenie(Lazy<IGraphSelectorManager> graphSelectorManager)
            : base(graphSelectorManager, "Feedback")
        {
        }

        /// <summary>
        /// The title key is fixed and does not depend on the configuration passed in.
        /// </summary>
        protected override string GetGraphTitleKey(GraphConfiguration configuration) =>
            "String.FittingGraph.Title.InsertionGain.Feedback";
    }
}
