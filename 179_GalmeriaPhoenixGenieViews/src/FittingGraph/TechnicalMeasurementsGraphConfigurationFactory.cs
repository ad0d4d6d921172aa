using System;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    /// <summary>
    /// Configuration factory for configuring technical measurements views.
    /// </summary>
    internal class TechnicalMeasurementsGraphConfigurationFactory : DefaultGraphConfigurationFactory
    {
        /// <summary>
        /// Construct a new <see cref="TechnicalMeasurementsGraphConfigurationFactory"/> instance.
        /// </summary>
        /// <param name="graphSelectorManager">The graph selector manager.</param>
        /// <param name="configurationId">The ID for the graph configuration.</param>
        public TechnicalMeasurementsGraphConfigurationFactory(Lazy<IGraphSelectorManager> graphSelectorManager, string configurationId)
            : base(graphSelectorManager, configurationId)
        {
        }

        /// <inheritdoc />
        public override GraphConfiguration Create(string locale)
        {
            // Builds on the default configuration and only switches on technical-measurements mode
            // and turns off the extra curves.
            var graphConfiguration = base.Create(locale);

            // Standard configuration
            graphConfiguration.IsInTechnicalMeasurementsMode = true;
            graphConfiguration.ShowMaxResponse = false;
            // With no highlightable curves, no curve can be picked out in this view.
            graphConfiguration.HighlightableCurves.Clear();

            return graphConfiguration;
        }
    }
}
