/*
 * Picks an aspect ratio name for a graph in the floating fitting view from its graph-type string.
 * Audiograms defer to the inherited audiogram logic, gain and output graphs get the IEC ratio, and
 * input-versus-output graphs get Square. Anything else gets Freestanding, including strings that
 * do not parse as GraphType.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews
{
    public class FloatingFittingGraphAspectRatioProvider : AudiogramAspectRatioProvider
    {
        public FloatingFittingGraphAspectRatioProvider(Lazy<IEventAggregator> eventAggregator, Lazy<IPreferenceManager> preferenceManager) :
            base(eventAggregator, preferenceManager)
        {
        }

        public override string AspectRatio(AxisType horizontalAxisType, string graphTypeString)
        {
            // Enum.TryParse is case-sensitive here and also accepts numeric strings, so
            // "couplergain" falls to Freestanding, while a number maps to whatever GraphType value
            // it equals.
            if (Enum.TryParse(graphTypeString, out GraphType graphType) is false)
            {    
                return GraphAspectRatio.Freestanding.ToString();
            }

            // The local predicates ignore their tagName argument and test only the parsed
            // graphType captured above.
            bool isAudiogram(string tagName) =>
                graphType == GraphType.AudiologicalView;

            bool isInputOutputGraph(string tagName) =>
                graphType == GraphType.InsertionGain ||
                graphType == GraphType.AutoFitCalibration ||
                graphType == GraphType.AutoFitUnaidedMeasurement ||
                graphType == GraphType.CouplerGain ||
                graphType == GraphType.CouplerOutput ||
                graphType == GraphType.FLogram ||
                graphType == GraphType.HeadGain ||
                graphType == GraphType.HeadOutput ||
                graphType == GraphType.InSituOutput ||
                graphType == GraphType.SkullGain ||
                graphType == GraphType.SkullOutput ||
                graphType == GraphType.SPLogram;

            bool isInputAgainstOutputGraph(string tagName) =>
                graphType == GraphType.CouplerInputOutput ||
                graphType == GraphType.InSituInputOutput ||
                graphType == GraphType.HeadInputOutput ||
                graphType == GraphType.SkullInputOutput;

            // The three groups do not overlap, so their order does not change the result:
            // "HeadInputOutput" reaches the Square branch, while "Speechmapping", a valid
            // GraphType in none of the groups, ends as Freestanding.
            if (isAudiogram(graphTypeString))
            {
                return base.AspectRatio(horizontalAxisType, graphTypeString);
            }
            else if (isInputOutputGraph(graphTypeString))
            {
                return GraphAspectRatio.IEC.ToString(); // Iec, the IEC ratio
            }
            else if (isInputAgainstOutputGraph(graphTypeString))
            {
                return GraphAspectRatio.Square.ToString();
            }

            return GraphAspectRatio.Freestanding.ToString();
        }
    }
}
