/*
 * Builds VerificationLtass print curves with the same source types and level filter as the LTASS
 * factory. Unlike that factory, it labels every curve with one AutoFit aided format instead of a
 * type-and-level label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit;

public class VerificationLtassAutoFitPrintCurvesFactory(string locale, int[] selectedInputLevels) : AutoFitPrintCurvesFactory(locale)
{
    public override CurveType SourceCurveTypes => CurveType.Ssi | CurveType.ResponseCurve | CurveType.ExternalCurveMeasured;

    public override UiCurveType UiCurveType => UiCurveType.VerificationLtass;

    public override IEnumerable<Curve> GetCurves(AutoFitPrintCurve[] responseCurves)
    {
        return base.GetCurves(responseCurves.Where(x => selectedInputLevels.Contains(x.InputLevel)).ToArray());
    }

    protected override string GetCurveLabel(int inputLevel, string locale = null)
    {
        // The input level is the format's only argument, applied with the invariant culture; if
        // the format has no placeholder, every level gets an identical label.
        var curveLabelFormat = "String.FittingGraph.CurveLabel.AutoFitAidedAutomatic".GetString(locale);
        return string.Format(CultureInfo.InvariantCulture, curveLabelFormat, inputLevel);
    }
}
