/*
 * Turns response curves of one source type into graph curves, one per input level. Each gets a
 * deferred label and a tooltip built from localized format strings. GetCurves filters the input by
 * SourceCurveType. For each match it builds a tooltip and a label that capture that curve, and it
 * drops any null result from GetCurve. The tooltip combines a graph-type phrase from Configuration
 * with the curve's input level and the hovered point. Its layout depends on UiCurveType.
 * Unsupported types get no tooltip. Subclasses supply the curve types and may set Rationale for
 * target tooltips.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Point = System.Windows.Point; // the curves' tooltip point (BusinessLogic has a Point too)
using Galmeria.Phoenix.CommonUI.Support.Preferences.Enums;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    /// <summary>
    ///     Responsible for creating Response curves.
    /// </summary>
    public abstract class ResponseCurvesFactory : SingleCurvesFactory
    {
        /// <summary>
        /// Read only by the TargetResponse tooltip; a null value produces an empty rationale name.
        /// </summary>
        protected Rationale Rationale { get; set; }

        protected ResponseCurvesFactory(GraphConfiguration configuration, string locale,
            Func<string, string>? labelKeyDecorator = null)
            : base(configuration, locale, labelKeyDecorator)
        {
        }

        /// <summary>
        ///     Get the sets of data to draw Curves of.
        /// </summary>
        public override IEnumerable<Curve> GetCurves(ResponseCurve[] responseCurves, PhoenixRange? selectedRange)
        {
            // A null array yields an empty sequence. The query is deferred, so filtering and curve
            // creation run when the result is enumerated. For example, matching curves at 50, 65
            // and 80 dB stimuli produce three curves.
            return responseCurves?.Where(responeCurve => responeCurve.Definition.CurveType == SourceCurveType)
                .Select(responseCurve =>
                    GetCurve(responseCurve, selectedRange, ResolveToolTip(responseCurve), ResolveLabel(responseCurve)))
                .Where(responseCurve => responseCurve != null)
                ?? [];
        }

        /// <summary>
        ///     Checks whether the given PhoenixRange matches the input level.
        /// </summary>
        protected static bool InputLevelMatches(PhoenixRange? range, double stimuli)
        {
            // The comparison within double.Epsilon amounts to exact equality. ZLevels {65} matches
            // a stimulus of 65 but not 65.5, and a null range or null ZLevels gives false.
            return range?.ZLevels?.Any(c => Math.Abs(c - stimuli) < double.Epsilon) == true;
        }

        protected static bool InputLevelMatches(PhoenixRange? range, ResponseCurve responseCurve)
        {
            // A null responseCurve returns false before any of its fields are read.
            return responseCurve is not null &&
                   range?.ZLevels?.Any(c => Math.Abs(c - responseCurve.Definition.Stimuli) < double.Epsilon) == true;
        }

        protected virtual Func<string> ResolveLabel(ResponseCurve responseCurve)
        {
            return () =>
            {
                // The stimulus is read when the label is requested, from the curve captured when
                // the label was created.
                double inputLevel = responseCurve.Definition.Stimuli;
                string graph = LabelKeyDecorator($"String.FittingGraph.CurveLabel.{UiCurveType}").GetString(Locale);

                string format = "String.FittingGraph.CurveLabel.ResponseCurve.Format(CurveLabel.InputLevel)".GetString(Locale);
                // For example, a curve label and a stimulus of 65 fill placeholders 0 and 1, with
                // the number formatted in the current culture.
                return string.Format(CultureInfo.CurrentCulture, format, graph, inputLevel);
            };
        }

        protected virtual Func<Point, string> ResolveToolTip(ResponseCurve responseCurve)
        {
            return point =>
            {
                // The graph and coupler types are read from Configuration on each tooltip request,
                // not at creation.
                var graphTypeToolTip = GetGraphTypeToolTip(Configuration.GraphType, Configuration.CouplerType);
                var inputLevelToolTip = GetInputLevelToolTip(responseCurve.Definition.Stimuli);
                _ = Configuration.GraphYUnitKey;
                var pointToolTip = GetPointToolTip(point);

                // The tooltip layout depends on UiCurveType. Instrument and target responses use
                // dedicated formats, and the listed fitting and measurement types reuse the curve
                // label.
                switch (UiCurveType)
                {
                    case UiCurveType.InstrumentResponse:
                        {
                            string calculationMethod = "String.FittingGraph.ToolTip.CalculationMethod.Simulated".GetString(Locale);

                            string format = "String.FittingGraph.ToolTip.CurveType.InstrumentResponse.Format(GraphType.CalculationMethod.InputLevel.Point)".GetString(Locale);
                            return string.Format(CultureInfo.CurrentCulture, format, graphTypeToolTip, calculationMethod, inputLevelToolTip, pointToolTip);
                        }
                    case UiCurveType.TargetResponse:
                        {
                            string calculationMethod = "String.FittingGraph.ToolTip.CalculationMethod.Target".GetString(Locale);
                            // A null Rationale leaves the rationale slot empty, so the
                            // five-argument format still gets every placeholder.
                            string targetName = Rationale != null ? $"String.Common.Rationale.{Rationale.Name}".GetString(Locale) : string.Empty;
                            string format = "String.FittingGraph.ToolTip.CurveType.TargetResponse.Format(GraphType.Rationale.CalculationMethod.InputLevel.Point)".GetString(Locale);
                            return string.Format(CultureInfo.CurrentCulture, format, graphTypeToolTip, targetName, calculationMethod, inputLevelToolTip, pointToolTip);
                        }
                    // These types rebuild the same "label at input level" text that ResolveLabel
                    // produces, using the undecorated key. They then pair it with the point
                    // details.
                    case UiCurveType.AutoFitResponse:
                    case UiCurveType.AutoFitRlxThresholds:
                    case UiCurveType.ImpedanceResponse:
                    case UiCurveType.Measured:
                    case UiCurveType.TssResponse:
                    case UiCurveType.LoopGain314:
                        string curveType = UiCurveType.ToString();
                        var inputLevel = responseCurve.Definition.Stimuli;
                        string graph = $"String.FittingGraph.CurveLabel.{curveType}".GetString(Locale);
                        string format1 = "String.FittingGraph.CurveLabel.ResponseCurve.Format(CurveLabel.InputLevel)".GetString(Locale);
                        string formattedCurveLabel = string.Format(CultureInfo.CurrentCulture, format1, graph, inputLevel);
                        string format2 = "String.AutoFit.ToolTip.Format(CurveTitle.FrequencyAndUnit)".GetString(Locale);
                        return string.Format(CultureInfo.CurrentCulture, format2, formattedCurveLabel, pointToolTip);
                    // The REM tooltip has a fixed label and no input level.
                    case UiCurveType.ReugRem:
                        string graph2 = "String.AudiometricReug.CurveLabel.Rem".GetString(Locale);
                        string format3 = "String.AutoFit.ToolTip.Format(CurveTitle.FrequencyAndUnit)".GetString(Locale);
                        return string.Format(CultureInfo.CurrentCulture, format3, graph2,
                            pointToolTip);
                    // Types not listed get a null tooltip.
                    default:
                        return null;
                }
            };
        }

        private static string GetGraphTypeToolTip(GraphType graphType, CouplerType couplerType)
        {
            // Only the coupler graph types add the coupler type to the key. Any unlisted graph
            // type falls back to the missing-graph-type key.
            string key = graphType switch
            {
                GraphType.InsertionGain => $"String.FittingGraph.ToolTip.{graphType}",
                GraphType.InSituOutput => $"String.FittingGraph.ToolTip.{graphType}",
                GraphType.CouplerGain => $"String.FittingGraph.ToolTip.{graphType}.{couplerType}",
                GraphType.CouplerOutput => $"String.FittingGraph.ToolTip.{graphType}.{couplerType}",
                GraphType.HeadGain => $"String.FittingGraph.ToolTip.{graphType}",
                GraphType.HeadOutput => $"String.FittingGraph.ToolTip.{graphType}",
                GraphType.SkullGain => $"String.FittingGraph.ToolTip.{graphType}",
                GraphType.SkullOutput => $"String.FittingGraph.ToolTip.{graphType}",
                GraphType.Speechmapping => $"String.FittingGraph.ToolTip.{graphType}",
                _ => "String.FittingGraph.MissingGraphType"
            };

            // Resolved with the parameterless GetString overload rather than the factory's Locale.
            return key.GetString();
        }
    }
}
