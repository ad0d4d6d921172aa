/*
 * Base for factories that draw one curve from a single source curve type, which each subclass
 * names along with its UI curve type. GetCurves picks the first response curve of that type and
 * stores it in SourceCurve, where tooltip resolvers read it later. It then builds the curve
 * through GetCurve and passes the result to UpdateRange. It also formats the input-level and point
 * texts that subclasses put into tooltips.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using static Galmeria.Phoenix.CommonUI.PhoenixStringExtension;
using Point = System.Windows.Point;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public abstract class SingleCurvesFactory : UiCurvesFactory
    {
        protected abstract CurveType SourceCurveType { get; }

        /// <summary>
        /// Set only when a matching curve is found, so a later call with no match leaves the
        /// earlier curve in place; tooltip lambdas read it only when they run.
        /// </summary>
        protected BusinessLogic.ResponseManager.ResponseCurve SourceCurve { get; set; }

        protected Func<string, string> LabelKeyDecorator { get; }

        protected SingleCurvesFactory(GraphConfiguration configuration, string locale, Func<string, string> labelKeyDecorator = null)
            : base(configuration, locale)
        {
            // With no decorator given, the default LabelKeyDecorator's Decorate method is used, so
            // LabelKeyDecorator is never null.
            LabelKeyDecorator = labelKeyDecorator ?? new LabelKeyDecorator().Decorate;
        }

        public override IEnumerable<CurveType> SourceCurveTypes => new[] { SourceCurveType };

        protected IEnumerable<Curve> GetCurves(BusinessLogic.ResponseManager.ResponseCurve[] responseCurves, PhoenixRange selectedRange,
            Func<Point, string> toolTipResolver, Func<string> labelResolver)
        {
            // The null-conditional makes null input yield an empty result; the same happens when
            // no curve of SourceCurveType exists.
            var responseCurve = responseCurves?.FirstOrDefault(c => c.Definition.CurveType == SourceCurveType);
            if (responseCurve != null)
            {
                SourceCurve = responseCurve;
                // The selected range is passed only when IsMatchingRangeValue accepts it for the
                // whole set of response curves; otherwise the curve is built with no range.
                var curve = GetCurve(SourceCurve,
                    IsMatchingRangeValue(selectedRange, responseCurves) ? selectedRange : null, toolTipResolver, labelResolver);
                if (curve != null)
                {
                    var curves = new[] { curve };
                    // UpdateRange gets the caller's selectedRange unchanged, so an override can
                    // still apply its own check on it.
                    UpdateRange(selectedRange, curves);
                    return curves;
                }
            }
            return Enumerable.Empty<Curve>();
        }

        protected Curve GetCurve(BusinessLogic.ResponseManager.ResponseCurve responseCurve, PhoenixRange selectedRange,
            Func<Point, string> toolTipResolver = null, Func<string> labelResolver = null)
        {
            // Returns null for a null response curve. When SupportsSelectedRange is true, the
            // range is checked again against this single curve and handed to the curve; otherwise
            // the constructor without a range is used. Both forms take CurveType from UiCurveType,
            // Side from the definition and Z from the stimulus level.
            return responseCurve == null ? (Curve)null : SupportsSelectedRange ? new Curve(GetCurvePoints(responseCurve.Curve),
                IsMatchingRangeValue(selectedRange, responseCurve) ? selectedRange : null, toolTipResolver, labelResolver)
                {
                    CurveType = UiCurveType.ToString(),
                    Side = responseCurve.Definition.Side,
                    Z = responseCurve.Definition.Stimuli
                } : new Curve(GetCurvePoints(responseCurve.Curve), toolTipResolver, labelResolver)
                {
                    CurveType = UiCurveType.ToString(),
                    Side = responseCurve.Definition.Side,
                    Z = responseCurve.Definition.Stimuli
                };
        }

        protected string GetInputLevelToolTip(double inputLevel)
        {
            // The input level is formatted with the branded N0 number format in the current
            // culture, then placed into the localized input-level template.
            var inputLevelValue = inputLevel.ToString("String.NumberFormat.N0.Format(Value)".GetBrandedString(), CultureInfo.CurrentCulture);

            var inputLevelToolTip = "String.FittingGraph.ToolTip.InputLevel.Format(InputLevel)".GetString(Locale);
            return string.Format(CultureInfo.CurrentCulture, inputLevelToolTip, inputLevelValue);
        }

        protected string GetPointToolTip(Point point, string pointYUnitKey = null)
        {
            // Y is rounded before formatting. X is split by GetFrequencyString into a value and a
            // unit. The template then receives y value, y unit, x value and x unit in that order,
            // and the Y unit key falls back to Configuration.GraphYUnitKey when none is passed.
            var pointYValue = Math.Round(point.Y).ToString("String.NumberFormat.N0.Format(Value)".GetBrandedString(), CultureInfo.CurrentCulture);

            var frequency = point.X.GetFrequencyString();
            var pointXValue = frequency.Value;
            var pointXUnit = frequency.Unit;

            var pointToolTip = "String.FittingGraph.ToolTip.Point.Format(Value.YUnit.Frequency.Unit)".GetString(Locale);
            pointYUnitKey = pointYUnitKey ?? Configuration.GraphYUnitKey;
            var pointYUnit = pointYUnitKey.GetString(Locale);
            return string.Format(CultureInfo.CurrentCulture, pointToolTip,
                pointYValue, pointYUnit, pointXValue, pointXUnit);
        }
    }
}
