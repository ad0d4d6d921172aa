/*
 * Builds the normal hearing-threshold curve from the CurveNormalHtlAir response curve. It supplies
 * a localized label and a tooltip that joins that label with the point text, and leaves building
 * to SingleCurvesFactory. Unlike the internal threshold factory, it adds no audiogram markers.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Point = System.Windows.Point; // the curves' tooltip point (BusinessLogic has a Point too)

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class HtlNormalCurvesFactory : SingleCurvesFactory
    {
        public HtlNormalCurvesFactory(GraphConfiguration configuration, string locale, Func<string, string> labelKeyDecorator = null)
            : base(configuration, locale, labelKeyDecorator)
        {
        }

        public override UiCurveType UiCurveType => UiCurveType.HtlNormal;

        public override System.Collections.Generic.IEnumerable<Curve> GetCurves(ResponseCurve[] responseCurves, PhoenixRange selectedRange)
        {
            // This may be null when no matching curve exists; it is only handed to ResolveLabel,
            // which does not use it.
            ResponseCurve responseCurve = responseCurves.FirstOrDefault(p => p.Definition.CurveType == SourceCurveType);

            return GetCurves(responseCurves, selectedRange, ResolveToolTip(), ResolveLabel(responseCurve));
        }

        protected override CurveType SourceCurveType => CurveType.CurveNormalHtlAir;

        /// <summary>
        /// Not virtual, so subclasses can change the label but not this tooltip. Strings are looked
        /// up in Locale when the tooltip is built for a point.
        /// </summary>
        protected Func<Point, string> ResolveToolTip()
        {
            return point =>
            {
                string type = "String.FittingGraph.CurveLabel.HtlNormal".GetString(Locale);
                string subType = GetPointToolTip(point);
                string formatString = "String.FittingGraph.ToolTip.CurveType.Format(CurveType.Point)".GetString(Locale);

                return string.Format(CultureInfo.CurrentCulture, formatString, type, subType);
            };
        }

        protected virtual Func<string> ResolveLabel(ResponseCurve responseCurve)
        {
            // The key is passed through LabelKeyDecorator, so a decorator can switch to a
            // different string key.
            return () => LabelKeyDecorator("String.FittingGraph.CurveLabel.HtlNormal").GetString(Locale);
        }
    }
}
