using System;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    /// <summary>
    /// Configuration factory for configuring transfer settings views.
    /// </summary>
    internal class TransferSettingsGraphConfigurationFactory : DefaultGraphConfigurationFactory
    {
        /// <summary>
        /// Construct a new <see cref="TransferSettingsGraphConfigurationFactory"/> instance.
        /// </summary>
        /// <param name="graphSelectorManager">The graph selector manager.</param>
        /// <param name="configurationId">The ID for the graph configuration.</param>
        public TransferSettingsGraphConfigurationFactory(Lazy<IGraphSelectorManager> graphSelectorManager, string configurationId)
            : base(graphSelectorManager, configurationId)
        {
        }

        /// <inheritdoc />
        public override GraphConfiguration Create(string locale)
        {
            // Builds on the default configuration and adds the maximum response and feedback
            // curves for the settings-transfer screen.
            var graphConfiguration = base.Create(locale);

            // Standard configuration
            graphConfiguration.ShowMaxResponse = true;
            graphConfiguration.ShowFeedback = true;
            // With no highlightable curves, no curve can be picked out in this view.
            graphConfiguration.HighlightableCurves.Clear();

            return graphConfiguration;
        }
    }
}
