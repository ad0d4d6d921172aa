/*
 * Builds speech-mapping area curves by grouping response curves by stimulus input level. Each
 * group gets label and tooltip resolvers that carry that level. Text comes from localized format
 * strings filled with the curve label and the level. Subclasses choose the source curve types and
 * the UI curve kind.
 */
namespace Galmeria.Phoenix.GenieViews.FittingGraph.AutoFit.Speechmapping
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using Galmeria.Phoenix.BusinessLogic.ResponseManager;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;

    public abstract class SpeechmappingAreaCurvesFactory : AreaCurvesFactory
    {
        protected SpeechmappingAreaCurvesFactory(GraphConfiguration configuration, string locale, Func<string, string> labelKeyDecorator = null)
            : base(configuration, locale, labelKeyDecorator)
        {
        }

        public override IEnumerable<Curve> GetCurves(ResponseCurve[] responseCurves, PhoenixRange selectedRange)
        {
            // GroupBy keeps first-appearance order, so curves at 55, 65, 55 give a 55 group of
            // two, then a 65 group. This iterator body runs only when the result is enumerated.
            IEnumerable<IGrouping<double, ResponseCurve>> groupedBySpeechInputLevel = responseCurves
                .ToArray()
                .GroupBy(x => x.Definition.Stimuli);

            foreach (IGrouping<double, ResponseCurve> speechInputGroup in groupedBySpeechInputLevel)
            {
                foreach (var curve in GetAreaCurves(speechInputGroup.ToArray(), selectedRange, toolTipResolver: ResolveToolTip(speechInputGroup.Key), labelResolver: ResolveLabel(speechInputGroup.Key)))
                {
                    yield return curve;
                }
            }
        }

        /// <summary>
        /// Returns a deferred function, so strings are looked up when the label is requested. The
        /// decorated curve label and the stimulus fill placeholders 0 and 1 of the format.
        /// </summary>
        protected virtual Func<string> ResolveLabel(double stimuli)
        {
            return () =>
            {
                string curveLabel = LabelKeyDecorator(string.Concat("String.FittingGraph.CurveLabel.", UiCurveType)).GetString(Locale);
                string format = "String.FittingGraph.CurveLabel.ResponseCurve.Format(CurveLabel.InputLevel)".GetString(Locale);
                return string.Format(
                    CultureInfo.CurrentCulture,
                    format,
                    curveLabel,
                    stimuli);
            };
        }

        private Func<Point, string> ResolveToolTip(double stimuli)
        {
            // The tooltip title uses the same format as the label but the undecorated curve-label
            // key. The point text uses the sound pressure decibel unit.
            return (point) =>
            {
                string decibelSound = this.GetPointToolTip(point, "String.Common.Decibel.Spl");
                string curveLabel = ("String.FittingGraph.CurveLabel." + UiCurveType.ToString()).GetString(Locale);

                string stimuliLabel = "String.FittingGraph.CurveLabel.ResponseCurve.Format(CurveLabel.InputLevel)".GetString(Locale);
                string title = string.Format(CultureInfo.CurrentCulture, stimuliLabel, curveLabel, stimuli);
                string toolTipText = "String.AutoFit.ToolTip.Format(CurveTitle.FrequencyAndUnit)".GetString(Locale);
                return string.Format(
                    CultureInfo.CurrentCulture,
                    toolTipText,
                    title,
                    decibelSound);
            };
        }

        private string GetPointToolTip(Point point, string pointYUnitKey = null)
        {
            // Math.Round defaults to banker's rounding, so 62.5 shows as 62. The number format
            // itself comes from a branded string.
            string pointYValue = (Math.Round(point.Y)).ToString($"{"String.NumberFormat.N0.Format(Value)".GetBrandedString()}", CultureInfo.CurrentCulture);
            FrequencyString frequency = FrequencyExtensions.GetFrequencyString(point.X);
            string value = frequency.Value;
            string unit = frequency.Unit;

            const string defaultPointYUnitKey = "String.Common.Decibel";
            string tooltipKey = "String.FittingGraph.ToolTip.Point.Format(Value.YUnit.Frequency.Unit)".GetString(Locale);
            // A null unit key falls back to plain "String.Common.Decibel". The placeholders get
            // value, unit, frequency and frequency unit in that order.
            string pointStringYUnit = (pointYUnitKey ?? defaultPointYUnitKey).GetString(Locale);

            return string.Format(
                CultureInfo.CurrentCulture,
                tooltipKey,
                pointYValue,
                pointStringYUnit,
                value,
                unit);
        }
    }
}
