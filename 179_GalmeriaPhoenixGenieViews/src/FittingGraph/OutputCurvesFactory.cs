/*
 * Builds the fitting graph's output curves by passing the response curves and selected range to
 * the inherited area-curve builder, with one localized label for every curve it labels.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph;

public class OutputCurvesFactory : AidedSpectrumCurvesFactory
{
    public OutputCurvesFactory(GraphConfiguration configuration, string locale)
        : base(configuration, locale)
    {
    }

    public override UiCurveType UiCurveType => UiCurveType.OutputCurves;

    public override IEnumerable<Curve> GetCurves(ResponseCurve[] responseCurves, PhoenixRange selectedRange)
    {
        return GetAreaCurves(
            responseCurves,
            selectedRange,
            _ => { return "String.FittingGraph.CurveLabel.Output".GetString(Locale); },
            null);
    }
}
