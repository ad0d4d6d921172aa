using System;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    [Export(typeof(FeedbackManagerGraphConfigurationFactory), IsSingleton = true)]
    internal class FeedbackManagerGraphConfigurationFactoryGenie : FeedbackManagerGraphConfigurationFactory
    {
        /// <summary>
        /// Marks this factory as the one for the Genie graph type.
        /// </summary>
        public override GraphType GraphTypeValue => GraphType.Genie;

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
