/*
 * Converts between response types and graph types in both directions as extension methods. Several
 * response types collapse onto one graph type, so the reverse direction takes a coupler argument
 * to choose among them; the default IEC318 selects the white-noise variants. An unmapped value in
 * either direction logs a warning and falls back to insertion gain instead of throwing.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.Preferences.Enums;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    public static class GraphTypeConverter
    {
        /// <summary>
        /// This direction is lossy. The white-noise and LDL variants of coupler gain, output and
        /// input-output reach the same graph type, so a round trip through ToResponseType may
        /// return a different response type.
        /// </summary>
        public static GraphType ToGraphType(this ResponseType responseType)
        {
            switch (responseType)
            {
                case ResponseType.AudiologicalView:
                    return GraphType.AudiologicalView;
                case ResponseType.SpeechAndIndicatorLDL:
                    return GraphType.SPLogram;
                // WhiteNoiseLDL becomes coupler gain, the same as CouplerGainWhiteNoise below.
                // ToResponseType gives it back only for a non-IEC318 coupler.
                case ResponseType.WhiteNoiseLDL:
                    return GraphType.CouplerGain;
                case ResponseType.CouplerOutput:
                    return GraphType.CouplerOutput;
                // SpeechAndIndicatorLDLOutput is the non-IEC318 counterpart of
                // CouplerInputOutputWhiteNoise, and both become CouplerInputOutput.
                case ResponseType.SpeechAndIndicatorLDLOutput:
                    return GraphType.CouplerInputOutput;
                case ResponseType.InsertionGain:
                    return GraphType.InsertionGain;
                case ResponseType.InSituInputOutput:
                    return GraphType.InSituInputOutput;
                case ResponseType.InSituOutput:
                    return GraphType.InSituOutput;
                case ResponseType.CouplerGainWhiteNoise:
                    return GraphType.CouplerGain;
                case ResponseType.CouplerInputOutputWhiteNoise:
                    return GraphType.CouplerInputOutput;
                case ResponseType.CouplerOutputWhiteNoise:
                    return GraphType.CouplerOutput;
                case ResponseType.HeadGain:
                    return GraphType.HeadGain;
                case ResponseType.FLogramLDL:
                    return GraphType.FLogram;
                case ResponseType.HeadOutput:
                    return GraphType.HeadOutput;
                case ResponseType.HeadInputOutput:
                    return GraphType.HeadInputOutput;
                case ResponseType.SkullGain:
                    return GraphType.SkullGain;
                case ResponseType.SkullOutput:
                    return GraphType.SkullOutput;
                case ResponseType.SkullInputOutput:
                    return GraphType.SkullInputOutput;
                case ResponseType.Speechmapping:
                    return GraphType.Speechmapping;
                default:
                    // A caller cannot tell this fallback from a real insertion-gain response. For
                    // example, AutoFitCalibration has no case here, although ToResponseType
                    // produces it, so it comes back as InsertionGain.
                    typeof(GraphTypeConverter).Logger().Warn("Unsupported graph response type: " + responseType.ToString());
                    return GraphType.InsertionGain;
            }
        }

        /// <summary>
        /// The coupler matters only for the three coupler graph types, and every other case ignores
        /// it.
        /// </summary>
        public static ResponseType ToResponseType(this GraphType graphType, CouplerType coupler = CouplerType.IEC318)
        {
            switch (graphType)
            {
                case GraphType.AudiologicalView:
                    return ResponseType.AudiologicalView;
                case GraphType.SPLogram:
                    return ResponseType.SpeechAndIndicatorLDL;
                case GraphType.CouplerGain:
                    // For example, CouplerGain with IEC318 gives CouplerGainWhiteNoise, and with
                    // any other coupler it gives WhiteNoiseLDL. ToGraphType maps both back to
                    // CouplerGain.
                    return (coupler == CouplerType.IEC318) ? ResponseType.CouplerGainWhiteNoise : ResponseType.WhiteNoiseLDL;
                case GraphType.CouplerOutput:
                    return (coupler == CouplerType.IEC318) ? ResponseType.CouplerOutputWhiteNoise : ResponseType.CouplerOutput;
                case GraphType.CouplerInputOutput:
                    return (coupler == CouplerType.IEC318) ? ResponseType.CouplerInputOutputWhiteNoise : ResponseType.SpeechAndIndicatorLDLOutput;
                case GraphType.InsertionGain:
                    return ResponseType.InsertionGain;
                case GraphType.InSituInputOutput:
                    return ResponseType.InSituInputOutput;
                case GraphType.InSituOutput:
                    return ResponseType.InSituOutput;
                // The two AutoFit cases exist only in this direction, and ToGraphType sends them
                // to its default.
                case GraphType.AutoFitCalibration:
                    return ResponseType.AutoFitCalibration;
                case GraphType.AutoFitUnaidedMeasurement:
                    return ResponseType.AutoFitUnaidedMeasurement;
                case GraphType.HeadGain:
                    return ResponseType.HeadGain;
                case GraphType.FLogram:
                    return ResponseType.FLogramLDL;
                case GraphType.HeadOutput:
                    return ResponseType.HeadOutput;
                case GraphType.HeadInputOutput:
                    return ResponseType.HeadInputOutput;
                case GraphType.SkullGain:
                    return ResponseType.SkullGain;
                case GraphType.SkullOutput:
                    return ResponseType.SkullOutput;
                case GraphType.SkullInputOutput:
                    return ResponseType.SkullInputOutput;
                case GraphType.Speechmapping:
                    return ResponseType.Speechmapping;
                default:
                    // This is the same warning-and-InsertionGain fallback that ToGraphType uses.
                    typeof(GraphTypeConverter).Logger().Warn("Unsupported graph type: " + graphType.ToString());
                    return ResponseType.InsertionGain;
            }
        }
    }
}
