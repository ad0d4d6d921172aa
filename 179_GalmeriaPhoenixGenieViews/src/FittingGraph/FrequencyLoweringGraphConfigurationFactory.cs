using System;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    /// <summary>
    /// Graph configuration factory for graph shown in FrequencyLowering view.
    /// </summary>
    /// <remarks>Export to factory to avoid compositon of global GraphSelectorManager</remarks> 
    public class FrequencyLoweringGraphConfigurationFactory : DefaultGraphConfigurationFactory
    {
        public FrequencyLoweringGraphConfigurationFactory(Lazy<IGraphSelectorManager> graphSelectorManager, string configurationId) : base(graphSelectorManager, configurationId)
        {
        }

        public override GraphConfiguration Create(string locale)
        {
            // The base title and unit are kept. Clearing HighlightableCurves means no curve can be
            // highlighted in this view.
            var graphConfiguration = base.Create(locale);
            graphConfiguration.ShowSignalTypeLabel = true;
            graphConfiguration.HighlightableCurves.Clear();
            return graphConfiguration;
        }
    }
}
