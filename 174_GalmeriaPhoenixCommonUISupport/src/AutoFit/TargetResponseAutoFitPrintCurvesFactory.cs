/*
 * Builds target-response print curves from target gain and response curves, limited to the
 * selected input levels.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit;

public class TargetResponseAutoFitPrintCurvesFactory(string locale, int[] selectedInputLevels) : AutoFitPrintCurvesFactory(locale)
{
    public override CurveType SourceCurveTypes => CurveType.TargetGain | CurveType.ResponseCurve;

    public override UiCurveType UiCurveType => UiCurveType.TargetResponse;

    public override IEnumerable<Curve> GetCurves(AutoFitPrintCurve[] responseCurves)
    {
        return base.GetCurves(responseCurves.Where(x => selectedInputLevels.Contains(x.InputLevel)).ToArray());
    }

    protected override string GetCurveLabel(int inputLevel, string locale = null)
    {
        // The label is the target format filled with the input level using the invariant culture;
        // for inputLevel 65, 65 is the only argument passed to string.Format.
        var curveLabelFormat = "String.AudiometricReug.CurveLabel.Target.Format(TargetLevel)".GetString(locale);
        return string.Format(CultureInfo.InvariantCulture, curveLabelFormat, inputLevel);
    }
}
