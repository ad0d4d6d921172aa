/*
 * A mutable settings object describing how a graph is drawn: its type, signal, coupler, program,
 * which curves to show, and the title and unit keys. The Y-axis limits are computed on every read
 * from GraphType, so changing GraphType moves both limits together. FrequencyRangeData reads these
 * limits to size its area. Two small nested option classes hold SPLogram and audiological-view
 * switches, both defaulting to shown.
 */
using System;
using System.Collections.Generic;

using Galmeria.Phoenix.BusinessLogic;
// using Galmeria.Phoenix.CoreContracts;
using Galmeria.Phoenix.GenieViews.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Preferences;
using Galmeria.Phoenix.CommonUI.Support.Preferences.Enums;

namespace Galmeria.Phoenix.GenieViews
{
    public class GraphConfiguration
    {
        /// <summary>
        /// Defaults set Program to ProgramSlot.One and turn on the signal type label, the max
        /// response and the muted-indicator support. Other flags stay false, and the collections
        /// other than HighlightableCurves stay null.
        /// </summary>
        public GraphConfiguration()
        {
            Program = ProgramSlot.One;
            ShowSignalTypeLabel = true;
            ShowMaxResponse = true;
            IsMicrophoneMutedIndicatorSupported = true;

            // This list starts empty and has a private setter, so callers add to it rather than
            // replace it.
            HighlightableCurves = new List<UiCurveType>();
        }

        public GraphType GraphType { get; set; }

        public SignalType SignalType { get; set; }

        public CouplerType CouplerType { get; set; }

        public bool ShowMaxResponse { get; set; }

        public bool ShowTarget { get; set; }

        public IEnumerable<AudiologicalCurve> AudiologicalCurves { get; set; }

        public bool ShowFeedback { get; set; }

        public bool ShowSignalTypeLabel { get; set; }

        public bool ShowPreviousFeedback { get; set; }

        public bool ShowTinnitus { get; set; }

        public bool IsMicrophoneMutedIndicatorSupported { get; set; }

        /// <summary>
        /// Both option objects are getter-only and created per instance; callers change their flags
        /// instead of swapping them.
        /// </summary>
        public SplogramConfiguration SplogramConfiguration { get; } = new SplogramConfiguration();

        public AudiologicalViewConfiguration AudiologicalViewConfiguration { get; } = new AudiologicalViewConfiguration();

        public IEnumerable<double> InputLevels { get; set; }

        public IEnumerable<double> Frequencies { get; set; }

        public IncidenceAngle IncidenceAngle { get; set; }

        public BroadbandResolution BroadbandResolution { get; set; }

        public IEnumerable<CurveType> SupportedCurveTypes { get; set; }

        public bool ShowAutoFitAidedCurves { get; set; }

        public bool ShowAutoFitAidedCombinedCurves { get; set; }

        public bool ShowAutoFitInitialMeasurement { get; set; }

        public bool IsPrintGraph { get; set; }

        /// <summary>
        /// Paired with YAxisUpperLimit. For example, HeadGain spans -25 to 85 (110 units), and
        /// AutoFitCalibration spans -40 to 40.
        /// </summary>
        public double YAxisLowerLimit
        {
            get
            {
                switch (GraphType)
                {
                    case GraphType.SPLogram:
                        return 0;
                    case GraphType.InSituOutput:
                    case GraphType.CouplerOutput:
                        return 20;
                    case GraphType.HeadOutput:
                    case GraphType.SkullOutput:
                        return 15;

                    case GraphType.FLogram:
                    case GraphType.HeadInputOutput:
                    case GraphType.SkullInputOutput:
                        return -5;

                    case GraphType.InsertionGain:
                    case GraphType.AudiologicalView:
                    case GraphType.InSituInputOutput:
                    case GraphType.CouplerGain:
                    case GraphType.CouplerInputOutput:
                    case GraphType.ClfsGraph:
                    case GraphType.Speechmapping:
                        return -10;
                    case GraphType.HeadGain:
                    case GraphType.SkullGain:
                        return -25;
                    case GraphType.AutoFitUnaidedMeasurement:
                    case GraphType.AutoFitCalibration:
                        return -40;
                }

                // Any GraphType not named in the switch gets 0.
                return 0;
            }
        }

        /// <summary>
        /// For example, CouplerOutput spans 20 to 150. A GraphType not named in this switch returns
        /// 0, and with a lower limit of 0 the vertical range collapses to zero height.
        /// </summary>
        public double YAxisUpperLimit
        {
            get
            {
                switch (GraphType)
                {
                    case GraphType.SPLogram:
                    case GraphType.InSituOutput:
                    case GraphType.InSituInputOutput:
                    case GraphType.CouplerOutput:
                    case GraphType.CouplerInputOutput:
                    case GraphType.ClfsGraph:
                    case GraphType.Speechmapping:
                        return 150;
                    case GraphType.FLogram:
                    case GraphType.HeadOutput:
                    case GraphType.HeadInputOutput:
                    case GraphType.SkullOutput:
                    case GraphType.SkullInputOutput:
                        return 145;
                    case GraphType.AudiologicalView:
                    {
                        return 140;
                    }

                    case GraphType.InsertionGain:
                    case GraphType.CouplerGain:
                        return 100;

                    case GraphType.HeadGain:
                    case GraphType.SkullGain:
                        return 85;

                    case GraphType.AutoFitUnaidedMeasurement:
                        return 60;
                    case GraphType.AutoFitCalibration:
                        return 40;
                }

                return 0;
            }
        }

        public ProgramSlot Program { get; set; }

        public string GraphTitleKey { get; set; }

        public string GraphTitleDescriptionKey { get; set; }

        public string GraphYUnitKey { get; set; }

        public IList<UiCurveType> HighlightableCurves { get; private set; }

        public bool IsInTechnicalMeasurementsMode { get; set; }

        /// <summary>
        /// An optional delegate that turns a SignalType into label text; the constructor leaves it
        /// null.
        /// </summary>
        public Func<SignalType, string> SignalTypeLabelResolver { get; set; }

        public IEnumerable<SpeechmappingCurveTypeId> SpeechmappingCurves { get; set; }
    }

    /// <summary>
    /// Audiological view options; the bone-conduction audiogram curve is shown by default.
    /// </summary>
    public class AudiologicalViewConfiguration
    {
        public bool ShowBcAudiogramCurve { get; set; } = true;
    }

    /// <summary>
    /// SPLogram options; the speech signal and the normal threshold curve are shown by default.
    /// </summary>
    public class SplogramConfiguration
    {
        public bool ShowSpeechSignal { get; set; } = true;

        public bool ShowHtlNormal { get; set; } = true;

    }
}
