/*
 * Holds the x and y axis settings for a fitting graph and recomputes them from a
 * GraphConfiguration. UpdateAxisData sets the x axis from the graph type alone, choosing a 100 to
 * 10000 frequency range or a -10 to 130 level range. It then sets the y axis from the
 * configuration's limits and unit key, a line step read from preferences and a label range fixed
 * per graph type. Both axis objects are created once and changed in place, so holders of XAxis or
 * YAxis see every update. Graph types outside the handled set throw InvalidOperationException.
 */
using System;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    /// <summary>
    /// Not a singleton, so each graph gets its own axis state.
    /// </summary>
    [Export(typeof(AxisData), IsSingleton = false)]
    public class AxisData
    {
        /// <summary>
        /// Factory method required when multiple grid scales are generated.
        /// </summary>
        [ImportingFactory]
        public delegate AxisData Factory();

        /// <summary>
        /// Read lazily, only when the y axis line step is computed.
        /// </summary>
        private readonly Lazy<IPreferenceManager> preferenceManager;

        /// <summary>
        /// Get-only and created once; every update mutates this same instance.
        /// </summary>
        internal GraphAxisData XAxis { get; } = new GraphAxisData();

        internal GraphAxisData YAxis { get; } = new GraphAxisData();

        [ImportingConstructor]
        public AxisData(Lazy<IPreferenceManager> preferenceManager)
        {
            this.preferenceManager = preferenceManager;
        }

        /// <summary>
        /// An unsupported graph type throws from the x axis step before the y axis is touched.
        /// </summary>
        internal void UpdateAxisData(GraphConfiguration graphConfiguration)
        {
            this.UpdateXAxisData(graphConfiguration.GraphType);
            this.UpdateYAxisData(graphConfiguration);
        }

        private void UpdateXAxisData(GraphType graphType)
        {
            this.XAxis.LabelStep = 20;

            switch (graphType)
            {
                case GraphType.CouplerGain:
                case GraphType.CouplerOutput:
                case GraphType.InsertionGain:
                case GraphType.InSituOutput:
                case GraphType.AudiologicalView:
                case GraphType.SPLogram:
                case GraphType.AutoFitCalibration:
                case GraphType.AutoFitUnaidedMeasurement:
                case GraphType.ClfsGraph:
                case GraphType.FLogram:
                case GraphType.HeadGain:
                case GraphType.HeadOutput:
                case GraphType.SkullGain:
                case GraphType.SkullOutput:
                case GraphType.Speechmapping:
                    this.XAxis.Maximum = 10000;
                    this.XAxis.Minimum = 100;
                    // Depends on the LabelMaximum the x axis already holds, which this class does
                    // not assign: 10000 picks the kHz label placed at 0.98, and any other value
                    // picks the Hz label at 1.
                    if (this.XAxis.LabelMaximum == 10000)
                    {
                        this.XAxis.TitleHorizontalPosition = 0.98;
                        this.XAxis.LabelKey = "String.Common.Frequency.10000.KHz";
                    }
                    else
                    {
                        this.XAxis.TitleHorizontalPosition = 1;
                        this.XAxis.LabelKey = "String.Common.Graph.Axis.Hz";
                    }

                    this.XAxis.AxisType = AxisType.Default;
                    this.XAxis.LabelKeyFormatString = "String.Common.Frequency.{0}";
                    break;
                // Input-output graphs put input level on the x axis from -10 to 130, with plain
                // numeric labels and no frequency format string.
                case GraphType.InSituInputOutput:
                case GraphType.CouplerInputOutput:
                case GraphType.HeadInputOutput:
                case GraphType.SkullInputOutput:
                    this.XAxis.Maximum = 130;
                    this.XAxis.Minimum = -10;
                    this.XAxis.LabelKey = "String.Common.Decibel.Spl";
                    this.XAxis.AxisType = AxisType.GenericValues;
                    this.XAxis.LabelKeyFormatString = null;
                    break;
                default:
                    throw new InvalidOperationException($"Graph type {graphType} is not supported");
            }
        }

        private void UpdateYAxisData(GraphConfiguration graphConfiguration)
        {
            // As the y axis labels are always whole numbers, we need to keep the step at same multiples of the maximum prefs value
            // to avoid having extra labels
            this.YAxis.LabelStep = 20;
            this.YAxis.MajorStep = this.GetYAxisLinesStep(graphConfiguration);
            // The plotted limits come from the configuration; the labelled range is set separately
            // per graph type below.
            this.YAxis.Maximum = graphConfiguration.YAxisUpperLimit;
            this.YAxis.Minimum = graphConfiguration.YAxisLowerLimit;
            this.YAxis.AxisType = AxisType.GenericValues;
            this.SetYAxisLabelsRange(graphConfiguration);
            this.YAxis.LabelKey = graphConfiguration.GraphYUnitKey;
        }

        /// <summary>
        /// Audiogram graphs use the audiogram scale-lines preference and all others use the
        /// technical one; the int preference is widened to double.
        /// </summary>
        private double? GetYAxisLinesStep(GraphConfiguration graphConfiguration)
        {
            if (graphConfiguration.GraphType.IsAudiogramGraph())
            {
                return preferenceManager.Value.GetPreference<int>(GraphPreferencePaths.AudiogramScaleLinesPath);
            }

            return preferenceManager.Value.GetPreference<int>(GraphPreferencePaths.TechnicalScaleLinesPath);
        }

        private void SetYAxisLabelsRange(GraphConfiguration graphConfiguration)
        {
            // Reset to 0 first so graph types that set only a maximum, such as InsertionGain
            // giving 0 to 80, don't keep a minimum left from a previous type.
            this.YAxis.LabelMinimum = 0.0;
            switch (graphConfiguration.GraphType)
            {
                case GraphType.AudiologicalView:
                case GraphType.InSituInputOutput:
                case GraphType.CouplerInputOutput:
                case GraphType.ClfsGraph:
                case GraphType.FLogram:
                case GraphType.HeadInputOutput:
                case GraphType.SkullInputOutput:
                case GraphType.Speechmapping:
                    this.YAxis.LabelMaximum = 140.0;
                    break;
                case GraphType.CouplerGain:
                    this.YAxis.LabelMinimum = -20.0;
                    this.YAxis.LabelMaximum = 80.0;
                    break;
                case GraphType.InSituOutput:
                case GraphType.CouplerOutput:
                    this.YAxis.LabelMinimum = 20.0;
                    this.YAxis.LabelMaximum = 140.0;
                    break;
                case GraphType.InsertionGain:
                    this.YAxis.LabelMaximum = 80.0;
                    break;
                case GraphType.SPLogram:
                    this.YAxis.LabelMaximum = 160.0;
                    break;
                case GraphType.AutoFitCalibration:
                    this.YAxis.LabelMinimum = -20.0;
                    this.YAxis.LabelMaximum = 20.0;
                    break;
                case GraphType.AutoFitUnaidedMeasurement:
                    this.YAxis.LabelMinimum = -40.0;
                    this.YAxis.LabelMaximum = 40.0;
                    break;
                case GraphType.HeadGain:
                case GraphType.SkullGain:
                    this.YAxis.LabelMinimum = -20.0;
                    this.YAxis.LabelMaximum = 80.0;
                    break;
                case GraphType.HeadOutput:
                case GraphType.SkullOutput:
                    this.YAxis.LabelMinimum = 20.0;
                    this.YAxis.LabelMaximum = 140.0;
                    break;
                default:
                    throw new InvalidOperationException(
                        "Graph type is not supported:" + graphConfiguration.GraphType);
            }
        }
    }
}
