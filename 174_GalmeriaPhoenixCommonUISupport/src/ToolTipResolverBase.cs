/*
 * Builds localized audiogram tooltip text from a chart point. GetToolTipString rounds the point's
 * value, splits its frequency into number and unit and fills a format string. The two factory
 * methods return closures that call it for each point, and one of them adds text for a measurement
 * tag that GetMeasurementTagString parses from its name.
 */
using System;
using System.Globalization;
using System.Windows;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.CommonUI;


namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Class that contains the logic to build the text for a tooltip.
    /// </summary>
    public static class ToolTipResolverBase
    {
        public static string GetMeasurementTagString(string tagName)
        {
            var measurementTag = OfficeAudiogramMeasurementTag.None;

            // Null, empty or unparsable names give null; Enum.TryParse here is case-sensitive and
            // also accepts numeric values and comma-separated names.
            if (string.IsNullOrEmpty(tagName) || !Enum.TryParse(tagName, out measurementTag))
            {
                return null;
            }
            else
            {
                // None and Measurable carry no tag text.
                if (measurementTag == OfficeAudiogramMeasurementTag.None ||
                    measurementTag == OfficeAudiogramMeasurementTag.Measurable)
                {
                    return null;
                }
                else
                {
                    // Tags not matched below return an empty string rather than null; callers
                    // treat both as no tag.
                    var tagString = string.Empty;
                    if (measurementTag == OfficeAudiogramMeasurementTag.MeasurableNoResponse ||
                        measurementTag == OfficeAudiogramMeasurementTag.UnmeasurableNoResponse)
                    {
                        tagString = PhoenixStringExtension.GetString("String.Audiogram.ToolTip.Tag.NoResponse");
                    }
                    else if (measurementTag == OfficeAudiogramMeasurementTag.MeasurableUnmeasurable ||
                             measurementTag == OfficeAudiogramMeasurementTag.UnmeasurableUnmeasurable)
                    {
                        tagString = PhoenixStringExtension.GetString("String.Audiogram.ToolTip.Tag.Unmeasurable");
                    }
                    return tagString;
                }
            }
        }

        public static Func<Point, string> GetAudiologicalCurveToolTip(string curveLabel, string toolTipFormatString)
        {
            return point =>
            {
                // The label and format are captured once, so the closure does not follow later
                // language changes, and the tag argument is left null.
                return GetToolTipString(point, curveLabel, toolTipFormatString);
            };
        }

        public static Func<Point, string, string> GetAudiologicalCurveToolTipWithTag(string curveLabelResourceKey)
        {
            return (point, tagname) =>
            {
                // Both resource lookups happen on each call, so the tooltip uses the language
                // current at that moment.
                var tagstring = GetMeasurementTagString(tagname);
                // The format with a tag placeholder is chosen only when the tag yields non-empty
                // text.
                var toolTipString = PhoenixStringExtension.GetString(string.IsNullOrEmpty(tagstring) ? "String.Audiogram.ToolTip.Format(Curvetype.Value.Frequency.Unit)" : "String.Audiogram.ToolTip.Format(Curvetype.Value.Frequency.Unit.Tag)");
                var curveName = PhoenixStringExtension.GetString(curveLabelResourceKey);
                return GetToolTipString(point, curveName, toolTipString, tagstring);
            };
        }

        /// <summary>
        /// Will build and return the tooltip string, depending on the parameters.
        /// </summary>
        /// <param name="point">The point that holds the Frequency and Value (Y) which will be displayed in the Tooltip</param>
        /// <param name="curveLabelString">Name of the curve</param>
        /// <param name="toolTipFormatString">Format string for the tooltip</param>
        /// <param name="tagString">Optional Tag to be displayed</param>
        /// <returns>a tooltip string</returns>
        public static string GetToolTipString(Point point, string curveLabelString, string toolTipFormatString, string tagString = null)
        {
            // Math.Round rounds halves to even by default, so 42.5 becomes 42 and 43.5 becomes 44,
            // and the number is then formatted with the current culture.
            var valueString = Math.Round(point.Y).ToString(PhoenixStringExtension.GetBrandedString("String.NumberFormat.0.#.Format(Value)"), CultureInfo.CurrentCulture);
            var frequencyString = point.X.GetFrequencyString();
            var frequencyValueString = frequencyString.Value;
            var frequencyUnitString = frequencyString.Unit;
            // Placeholders are {0} curve label, {1} value, {2} frequency number, {3} frequency
            // unit and {4} tag, and a null tag formats as empty text. The invariant culture
            // affects only this outer step, since the parts are already strings.
            return string.Format(CultureInfo.InvariantCulture,
                toolTipFormatString,
                curveLabelString,
                valueString,
                frequencyValueString,
                frequencyUnitString,
                tagString);
        }
    }
}
