/*
 * Builds the MCL curve from the CurvesMclBody response curve with a localized label and point
 * tooltip, leaving the building to SingleCurvesFactory. No label key decorator is passed to the
 * base, and the label lambda uses the plain key.
 */
using System;
using System.Globalization;
using System.Windows;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Point = System.Windows.Point; // the curves' tooltip point (BusinessLogic has a Point too)

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class MclCurvesFactory : SingleCurvesFactory
    {
        public MclCurvesFactory(GraphConfiguration configuration, string locale)
            : base(configuration, locale)
        {
        }

        public override UiCurveType UiCurveType => UiCurveType.MCL;

        public override System.Collections.Generic.IEnumerable<Curve> GetCurves(BusinessLogic.ResponseManager.ResponseCurve[] responseCurves, PhoenixRange selectedRange)
        {
            // The label is a lambda with the undecorated key, so unlike the threshold factories
            // this label cannot be overridden.
            return GetCurves(responseCurves, selectedRange, ResolveToolTip(), () => "String.FittingGraph.CurveLabel.Mcl".GetString(Locale));
        }

        protected override CurveType SourceCurveType => CurveType.CurvesMclBody;

        /// <summary>
        /// Private, so subclasses cannot replace the tooltip. The strings are looked up in Locale
        /// when the tooltip is built for a point.
        /// </summary>
        private Func<Point, string> ResolveToolTip()
        {
            return point =>
            {
                string type = "String.FittingGraph.CurveLabel.Mcl".GetString(Locale);
                string subType = GetPointToolTip(point);
                string formatString = "String.FittingGraph.ToolTip.CurveType.Format(CurveType.Point)".GetString(Locale);

                return string.Format(CultureInfo.CurrentCulture, formatString, type, subType);
            };
        }
    }
}
