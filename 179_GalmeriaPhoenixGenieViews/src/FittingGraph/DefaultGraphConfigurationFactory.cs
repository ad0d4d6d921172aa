/*
 * Builds a graph configuration by fetching the selector manager's selected configuration for the
 * id given at construction, then deriving the title, description and y-unit resource keys from its
 * graph type. It also installs a signal-type label resolver that looks up a localized label in the
 * locale passed to Create. The three key methods are virtual, so subclasses can replace any of the
 * derived keys.
 */
using System;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    /// <summary>
    /// Defaults GraphConfigurationFactory. Shared configuration file is used to controll the configuration
    /// </summary>
    public class DefaultGraphConfigurationFactory : IGraphConfigurationFactory
    {
        /// <summary>
        /// Protected so subclasses can ask the same manager for supported curve types.
        /// </summary>
        protected Lazy<IGraphSelectorManager> GraphSelectorManager { get; }

        private readonly string graphSelectorConfigurationId;
        private const string GraphTitleResourceKeyFormat = "String.FittingGraph.Title.{0}{1}";

        public DefaultGraphConfigurationFactory(Lazy<IGraphSelectorManager> graphSelectorManager, string graphSelectorConfigurationId)
        {
            this.graphSelectorConfigurationId = graphSelectorConfigurationId;
            this.GraphSelectorManager = graphSelectorManager;
        }

        public virtual GraphConfiguration Create(string locale)
        {
            // The selected configuration must already carry its graph type, since all three key
            // lookups branch on it.
            var configuration = GraphSelectorManager.Value.GetSelectedConfiguration(graphSelectorConfigurationId);
            configuration.GraphTitleKey = GetGraphTitleKey(configuration);
            configuration.GraphTitleDescriptionKey = GetGraphDescriptionKey(configuration);
            configuration.GraphYUnitKey = this.GetGraphYUnitKey(configuration);


            // The lambda captures locale, so labels follow the locale of this Create call; for
            // example, SignalType.PinkNoise resolves the key String.Graph.Options.PinkNoise.Label.
            configuration.SignalTypeLabelResolver = signalType =>
            {
                return ("String.Graph.Options." + signalType + ".Label").GetString(locale);
            };

            return configuration;
        }

        /// <summary>
        /// Only graph types whose name contains Coupler get a coupler-type suffix: CouplerGain with
        /// coupler type T gives String.FittingGraph.Title.CouplerGain.T, while InsertionGain gives
        /// String.FittingGraph.Title.InsertionGain.
        /// </summary>
        protected virtual string GetGraphTitleKey(GraphConfiguration configuration)
        {
            var supportOptional = configuration.GraphType.ToString().Contains("Coupler");

            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                GraphTitleResourceKeyFormat,
                configuration.GraphType,
                supportOptional ? "." + configuration.CouplerType : string.Empty);
        }

        protected virtual string GetGraphDescriptionKey(GraphConfiguration configuration)
        {
            // The graph types listed here get no description key.
            if (configuration.GraphType == GraphType.AudiologicalView ||
                configuration.GraphType == GraphType.SPLogram ||
                configuration.GraphType == GraphType.CouplerInputOutput ||
                configuration.GraphType == GraphType.InSituInputOutput ||
                configuration.GraphType == GraphType.FLogram ||
                configuration.GraphType == GraphType.HeadInputOutput ||
                configuration.GraphType == GraphType.SkullInputOutput)
            {
                return null;
            }

            // Otherwise the key depends on ShowTarget as the selected configuration holds it at
            // this point.
            return configuration.ShowTarget
                ? "String.FittingGraph.Title.Description.TargetAndSimulated"
                : "String.FittingGraph.Title.Description.Simulated";
        }

        /// <summary>
        /// Graph types not listed, Speechmapping among them, throw InvalidOperationException, which
        /// makes the whole Create call fail.
        /// </summary>
        protected virtual string GetGraphYUnitKey(GraphConfiguration configuration)
        {
            switch (configuration.GraphType)
            {
                case GraphType.AudiologicalView:
                    return "String.Common.Decibel.Hl";
                case GraphType.InsertionGain:
                case GraphType.CouplerGain:
                case GraphType.AutoFitCalibration:
                case GraphType.AutoFitUnaidedMeasurement:
                    return "String.Common.Decibel";

                case GraphType.SPLogram:
                case GraphType.InSituOutput:
                case GraphType.InSituInputOutput:
                case GraphType.CouplerOutput:
                case GraphType.CouplerInputOutput:
                case GraphType.ClfsGraph:
                    return "String.Common.Decibel.Spl";
                case GraphType.HeadGain:
                case GraphType.SkullGain:
                    return "String.Common.Decibel.uNPa";
                case GraphType.FLogram:
                case GraphType.HeadOutput:
                case GraphType.HeadInputOutput:
                case GraphType.SkullOutput:
                case GraphType.SkullInputOutput:
                    return "String.Common.Decibel.uN";

                default:
                    throw new System.InvalidOperationException("Graph type is not supported:" + configuration.GraphType);
            }
        }
    }
}
