/*
 * Abstract base for feedback-manager graphs. It builds the default configuration, replaces its
 * graph type with GraphTypeValue, and fixes a single frequency of 1000, the AnsiS35 signal at
 * input level 45, target and feedback display, and the main signal plus target as highlightable
 * curves.
 */
using System;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public abstract class FeedbackManagerGraphConfigurationFactory : DefaultGraphConfigurationFactory
    {
        /// <summary>
        /// Returns the enum's default value unless a subclass overrides it.
        /// </summary>
        public virtual GraphType GraphTypeValue { get; }

        protected FeedbackManagerGraphConfigurationFactory(Lazy<IGraphSelectorManager> graphSelectorManager, string configurationId) : base(graphSelectorManager, configurationId)
        {
        }

        public override GraphConfiguration Create(string locale)
        {
            var configuration = base.Create(locale);

            configuration.GraphType = this.GraphTypeValue;
            configuration.SupportedCurveTypes =
                GraphSelectorManager.Value.GetSupportedCurveTypes(configuration.GraphType);

            configuration.Frequencies = new double[] {1000};
            configuration.SignalType = Preferences.SignalType.AnsiS35;
            configuration.InputLevels = new double[] {45};
            configuration.ShowTarget = true;
            configuration.ShowSignalTypeLabel = true;
            configuration.ShowFeedback = true;

            configuration.HighlightableCurves.Clear();
            configuration.HighlightableCurves.Add(UiCurveType.MainSignal);

            // Recomputed because the graph type changed after the base built its unit key.
            configuration.GraphYUnitKey = GetGraphYUnitKey(configuration);
            configuration.HighlightableCurves.Add(UiCurveType.Target);

            return configuration;
        }

        /// <summary>
        /// Yields no description key, whatever the graph type or target display.
        /// </summary>
        protected override string GetGraphDescriptionKey(GraphConfiguration configuration)
        {
            return null;
        }
    }
}
