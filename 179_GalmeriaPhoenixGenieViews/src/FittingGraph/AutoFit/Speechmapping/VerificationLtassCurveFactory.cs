/*
 * Supplies labels and tooltips for verification LTASS target curves by extending the base
 * selected-range curve factory. Curves with a stimulus of 90 get the verification LTASS label; all
 * other curves use the base behaviour.
 */
using System;
using System.Globalization;
using System.Windows;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
// using Galmeria.Phoenix.GenieViews.FittingGraph.Support;
using CurveType = Galmeria.Phoenix.BusinessLogic.CurveType;

namespace Galmeria.Phoenix.GenieViews.FittingGraph.AutoFit.Speechmapping;

public class VerificationLtassCurveFactory : AutoFitSupportsSelectedRangeResponseCurvesFactory
{
    public VerificationLtassCurveFactory(GraphConfiguration configuration, string locale)
        : base(configuration, locale)
    { }

    protected override Func<string?> ResolveLabel(ResponseCurve responseCurve)
    {
        // A difference below double.Epsilon is in effect an exact match, so only a stimulus of
        // exactly 90 takes this branch.
        if (Math.Abs(responseCurve.Definition.Stimuli - 90) < double.Epsilon)
        {
            // The key is decorated and localized only when the returned delegate is called.
            return () => (LabelKeyDecorator("String.FittingGraph.CurveLabel." + UiCurveType.SpeechmappingVerificationLtass))!.GetString(Locale);
        }

        return base.ResolveLabel(responseCurve);
    }

    protected override Func<Point, string> ResolveToolTip(ResponseCurve responseCurve)
    {
        if (Math.Abs(responseCurve.Definition.Stimuli - 90) < double.Epsilon)
        {
            return (point) =>
            {
                var pointToolTip = GetPointToolTip(point);
                var curveLabel = ("String.FittingGraph.CurveLabel." + UiCurveType.SpeechmappingVerificationLtass).GetString(Locale);
                var resultFormat = "String.AutoFit.ToolTip.Format(CurveTitle.FrequencyAndUnit)".GetString(Locale);
                // The curve label is the first format argument and the point text the second, so
                // the localized format string decides their order.
                return string.Format(CultureInfo.CurrentCulture, resultFormat, curveLabel, pointToolTip);
            };
        }

        return base.ResolveToolTip(responseCurve);
    }


    /// <summary>
    /// These fixed types tie the factory to the verification LTASS target curve.
    /// </summary>
    public override UiCurveType UiCurveType
    {
        get { return UiCurveType.SpeechmappingVerificationLtassTarget; }
    }

    protected override CurveType SourceCurveType
    {
        get { return CurveType.SpeechmappingVerificationLtassTarget; }
    }
}
