/*
 * Builds the acoustics-view graph configuration by taking the "Acoustics" selector configuration
 * through the default factory and then switching on the feedback display.
 */
using System;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    /// <summary>
    /// Graph configuration factory for graph shown in acoustics view.
    /// </summary>
    [Export(typeof(AcousticsGraphConfigurationFactory), IsSingleton = true)]
    public class AcousticsGraphConfigurationFactory : DefaultGraphConfigurationFactory
    {
        [ImportingConstructor]
        public AcousticsGraphConfigurationFactory(Lazy<IGraphSelectorManager> graphSelectorManager) : base(graphSelectorManager, "Acoustics")
        {
        }

        public override GraphConfiguration Create(string locale)
        {
            var configuration = base.Create(locale);

            // Set after the base build, so it overrides whatever the selected configuration held.
            configuration.ShowFeedback = true;

            return configuration;
        }
    }
}
