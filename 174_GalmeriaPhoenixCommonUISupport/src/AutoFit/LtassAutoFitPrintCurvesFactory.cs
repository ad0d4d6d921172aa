/*
 * Builds VerificationLtass print curves from Ssi, response and measured external curves, keeping
 * only those at the selected input levels before the base factory processes them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit;

public class LtassAutoFitPrintCurvesFactory(string locale, int[] selectedInputLevels) : AutoFitPrintCurvesFactory(locale)
{
    public override CurveType SourceCurveTypes => CurveType.Ssi | CurveType.ResponseCurve | CurveType.ExternalCurveMeasured;

    public override UiCurveType UiCurveType => UiCurveType.VerificationLtass;

    public override IEnumerable<Curve> GetCurves(AutoFitPrintCurve[] responseCurves)
    {
        // If selectedInputLevels is null, Contains throws; if it is empty, the base receives an
        // empty array.
        return base.GetCurves(responseCurves.Where(x => selectedInputLevels.Contains(x.InputLevel)).ToArray());
    }

    protected override string GetCurveLabel(int inputLevel, string locale = null)
    {
        // Level 90 gets the measured MPO label instead of a level-specific one, and that label is
        // looked up with the factory's Locale rather than the locale argument.
        if (inputLevel == 90)
        {
            return ("String.FittingGraph.CurveLabel." + nameof(UiCurveType.ExternalMpoMeasured)).GetString(Locale);
        }

        var uiCurveTypeString = ("String.FittingGraph.CurveLabel." + UiCurveType.ToString()).GetString(locale);
        var curveLabelInputLevelFormat = "String.FittingGraph.CurveLabel.ResponseCurve.Format(CurveLabel.InputLevel)".GetString(locale);
        return string.Format(CultureInfo.CurrentCulture, curveLabelInputLevelFormat, uiCurveTypeString, inputLevel);
    }
}
