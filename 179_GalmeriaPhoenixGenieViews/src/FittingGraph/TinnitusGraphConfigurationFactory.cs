/*
 * Adapts the base configuration for tinnitus display. It turns tinnitus on and the signal-type
 * label, microphone-muted indicator and target off, and forces normal speech. It then adjusts a
 * few graph types: SPLogram keeps only the MPO curve and hides the normal hearing threshold and
 * speech signal, AudiologicalView drops all audiological curves and the bone-conduction audiogram,
 * and CouplerOutput uses a fixed 65 input level with the ANSI S3.5 signal.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    /// <summary>
    /// Configuration factory for configuring Tinnitus graphs
    /// </summary>
    public class TinnitusGraphConfigurationFactory : DefaultGraphConfigurationFactory
    {
        /// <summary>
        /// Construct a new <see cref="TinnitusGraphConfigurationFactory"/> instance.
        /// </summary>
        /// <param name="graphSelectorManager">The graph selector manager.</param>
        /// <param name="configurationId">The ID for the graph configuration.</param>
        public TinnitusGraphConfigurationFactory(Lazy<IGraphSelectorManager> graphSelectorManager,
                    string configurationId) : base(graphSelectorManager, configurationId)
        {
        }

        /// <inheritdoc/>
        public override GraphConfiguration Create(string locale)
        {
            var graphConfiguration = base.Create(locale);

            graphConfiguration.ShowSignalTypeLabel = false;
            graphConfiguration.ShowTinnitus = true;
            graphConfiguration.IsMicrophoneMutedIndicatorSupported = false;

            graphConfiguration.ShowTarget = false;

            // This default applies to every graph type except CouplerOutput, which overrides it
            // further down.
            graphConfiguration.SignalType = SignalType.NormalSpeech;


            // Graph types without a case keep the base settings, apart from the general changes
            // made above.
            switch (graphConfiguration.GraphType)
            {
                case GraphType.SPLogram:
                    graphConfiguration.AudiologicalCurves = new List<AudiologicalCurve> { AudiologicalCurve.MPO };
                    graphConfiguration.SplogramConfiguration.ShowHtlNormal = false;
                    graphConfiguration.SplogramConfiguration.ShowSpeechSignal = false;
                    break;
                case GraphType.AudiologicalView:
                    graphConfiguration.AudiologicalCurves = new List<AudiologicalCurve> { };
                    graphConfiguration.AudiologicalViewConfiguration.ShowBcAudiogramCurve = false;
                    break;
                case GraphType.CouplerOutput:
                    // Replaces whatever input levels the base configuration chose with the single
                    // level 65.
                    graphConfiguration.InputLevels = new double[] { 65 };
                    graphConfiguration.SignalType = SignalType.AnsiS35;

                    break;

            }

            return graphConfiguration;
        }
    }
}
