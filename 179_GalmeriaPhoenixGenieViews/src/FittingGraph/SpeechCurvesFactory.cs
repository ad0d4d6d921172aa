/*
 * Shared base for the speech target and speech simulated factories, adding their localized label
 * and tooltip. GetCurves hands the selected range and both resolvers to
 * SingleCurvesFactory.GetCurves. The tooltip lambda reads SourceCurve only when it runs, and by
 * then the base GetCurves has already set it. Rationale is optional state that a subclass may fill
 * in.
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
    public abstract class SpeechCurvesFactory : SingleCurvesFactory
    {
        /// <summary>
        /// May stay null, in which case the rationale slot of the speech target tooltip is empty
        /// text.
        /// </summary>
        protected Rationale Rationale { get; set; }

        protected SpeechCurvesFactory(GraphConfiguration configuration, string locale, Func<string, string> labelKeyDecorator = null)
            : base(configuration, locale, labelKeyDecorator)
        {
        }

        public override IEnumerable<Curve> GetCurves(BusinessLogic.ResponseManager.ResponseCurve[] responseCurves, PhoenixRange selectedRange)
        {
            // The matched curve is handed to ResolveLabel; the default label here ignores it, but
            // overrides receive it.
            var responseCurve = responseCurves.FirstOrDefault(p => p.Definition.CurveType == SourceCurveType);
            return GetCurves(responseCurves, selectedRange, ResolveToolTip(), ResolveLabel(responseCurve));
        }

        protected virtual Func<string> ResolveLabel(BusinessLogic.ResponseManager.ResponseCurve responseCurve)
        {
            // The label is looked up on each call. The key, such as
            // String.FittingGraph.CurveLabel.SpeechTarget, passes through the decorator before
            // being localized.
            return () =>
            {
                return LabelKeyDecorator($"String.FittingGraph.CurveLabel.{UiCurveType}")
                    .GetString(Locale);
            };
        }

        protected Func<Point, string> ResolveToolTip()
        {
            return (point) =>
            {
                var curveTypeToolTip = $"String.FittingGraph.ToolTip.CurveType.{UiCurveType}".GetString(Locale);
                // Input level text is shown only for ReferenceOne or Selected stimulus types; any
                // other type leaves that template slot empty.
                var inputLevelToolTip = SourceCurve.Definition.StimuliType == StimuliType.ReferenceOne
                    || SourceCurve.Definition.StimuliType == StimuliType.Selected
                    ? GetInputLevelToolTip(SourceCurve.Definition.Stimuli)
                    : string.Empty;
                var pointToolTip = GetPointToolTip(point, null);

                // Only SpeechTarget and SpeechSimulated produce text; any other UI curve type
                // falls through to null.
                switch (UiCurveType)
                {
                    case UiCurveType.SpeechTarget:
                        {
                            var calculationMethodToolTip = "String.FittingGraph.ToolTip.CalculationMethod.Target".GetString(Locale);
                            // The rationale key is built from Rationale.Name.
                            var rationaleToolTip = Rationale == null ? string.Empty : $"String.Common.Rationale.{Rationale.Name}".GetString(Locale);
                            var toolTipFormat = "String.FittingGraph.ToolTip.CurveType.SpeechTarget.Format(CurveType.Rationale.CalculationMethod.InputLevel.Point)".GetString(Locale);
                            return string.Format(CultureInfo.CurrentCulture, toolTipFormat,
                                curveTypeToolTip, rationaleToolTip, calculationMethodToolTip, inputLevelToolTip, pointToolTip);
                        }
                    case UiCurveType.SpeechSimulated:
                        {
                            var calculationMethodToolTip = "String.FittingGraph.ToolTip.CalculationMethod.Simulated".GetString(Locale);
                            var toolTipFormat = "String.FittingGraph.ToolTip.CurveType.SpeechSimulated.Format(CurveType.CalculationMethod.InputLevel.Point)".GetString(Locale);
                            return string.Format(CultureInfo.CurrentCulture, toolTipFormat,
                                curveTypeToolTip, calculationMethodToolTip, inputLevelToolTip, pointToolTip);
                        }
                }
                return null;
            };
        }
    }
}
