/*
 * Builds the MPO curve for the fitting graph. GetCurves takes the first response curve whose
 * definition type equals the subclass's SourceCurveType. It passes that curve to the base
 * GetCurves overload, together with a tooltip builder and a deferred label. Subclasses choose
 * UiCurveType and SourceCurveType. The target variant also sets Rationale, which the tooltip reads
 * when it is evaluated.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Point = System.Windows.Point; // the curves' tooltip point (BusinessLogic has a Point too)

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    /// <summary>
    ///     Responsible for creating MPO curves for the fitting graph.
    /// </summary>
    public abstract class MpoCurvesFactory : SingleCurvesFactory
    {
        /// <summary>
        /// Set in the shown code only by MpoTargetCurvesFactory, and read only by the MpoTarget
        /// tooltip branch.
        /// </summary>
        protected Rationale Rationale { get; set; }

        protected MpoCurvesFactory(GraphConfiguration configuration, string locale,
            Func<string, string>? labelKeyDecorator = null)
            : base(configuration, locale, labelKeyDecorator)
        {
        }

        /// <summary>
        ///     Get the sets of data to draw Curves of.
        /// </summary>
        public override IEnumerable<Curve> GetCurves(ResponseCurve[] responseCurves, PhoenixRange? selectedRange)
        {
            // FirstOrDefault yields null when no curve has the source type. The base ResolveLabel
            // ignores its argument, so that null passes through harmlessly.
            var responseCurve = responseCurves.FirstOrDefault(p => p.Definition.CurveType == SourceCurveType);
            return GetCurves(responseCurves, selectedRange, ResolveToolTip(), ResolveLabel(responseCurve));
        }

        protected virtual Func<string> ResolveLabel(ResponseCurve responseCurve)
        {
            // The label is returned as a function, so the decorated key is resolved against Locale
            // each time the label is requested.
            return () => LabelKeyDecorator($"String.FittingGraph.CurveLabel.{UiCurveType}").GetString(Locale);
        }

        private Func<Point, string> ResolveToolTip()
        {
            return point =>
            {
                string graph = $"String.FittingGraph.ToolTip.CurveType.{UiCurveType}".GetString(Locale);
                string pointDetails = GetPointToolTip(point);

                // The MpoTarget format takes four arguments (graph, rationale, calculation method,
                // point), while the MpoSimulated format takes three.
                switch (UiCurveType)
                {
                    case UiCurveType.MpoTarget:
                        string calculationMethodTarget = "String.FittingGraph.ToolTip.CalculationMethod.Target".GetString(Locale);
                        // A null Rationale becomes an empty string, so the four-argument target
                        // format still receives every placeholder.
                        string rationale = Rationale is not null ? $"String.Common.Rationale.{Rationale.Name}".GetString(Locale) : string.Empty;
                        string format = "String.FittingGraph.ToolTip.CurveType.MpoTarget.Format(CurveType.Rationale.CalculationMethod.Point)".GetString(Locale);
                        return string.Format(CultureInfo.CurrentCulture, format, graph, rationale, calculationMethodTarget, pointDetails);

                    case UiCurveType.MpoSimulated:
                        string calculationMethod = "String.FittingGraph.ToolTip.CalculationMethod.Simulated".GetString(Locale);
                        string format2 = "String.FittingGraph.ToolTip.CurveType.MpoSimulated.Format(CurveType.CalculationMethod.Point)".GetString(Locale);
                        return string.Format(CultureInfo.CurrentCulture, format2, graph, calculationMethod, pointDetails);

                    default:
                        // invalid MPO type - don't return tooltip
                        return null;
                }
            };
        }
    }
}
