/*
 * Builds MPO target print curves from Ssi, AutoFit MPO and external target curves, limited to the
 * selected input levels. Every curve gets the same MPO target label, looked up with the factory's
 * Locale, so the inputLevel and locale arguments have no effect on the text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit;

public class MpoTargetResponseAutoFitPrintCurvesFactory(string locale, int[] selectedInputLevels) : AutoFitPrintCurvesFactory(locale)
{
    public override CurveType SourceCurveTypes => CurveType.Ssi | CurveType.AutofitMpo | CurveType.ExternalCurveTarget;

    public override UiCurveType UiCurveType => UiCurveType.MpoTarget;

    public override IEnumerable<Curve> GetCurves(AutoFitPrintCurve[] responseCurves)
    {
        return base.GetCurves(responseCurves.Where(x => selectedInputLevels.Contains(x.InputLevel)).ToArray());
    }

    protected override string GetCurveLabel(int inputLevel, string locale = null)
    {
        return ("String.FittingGraph.CurveLabel." + nameof(UiCurveType.MpoTarget)).GetString(Locale);
    }
}
