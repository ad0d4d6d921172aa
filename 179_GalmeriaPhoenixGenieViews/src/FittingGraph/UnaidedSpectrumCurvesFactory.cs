/*
 * Produces the curves shown for the unaided spectrum curve type by passing the response curves and
 * selected range to the inherited area-curve builder, with a label localized through the
 * configured locale.
 */
using System.Collections.Generic;
using System.Windows;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class UnaidedSpectrumCurvesFactory : InputCurvesFactory
    {
        public UnaidedSpectrumCurvesFactory(GraphConfiguration configuration, string locale)
            : base(configuration, locale)
        {
        }

        public override UiCurveType UiCurveType => UiCurveType.UnaidedSpectrum;

        public override IEnumerable<Curve> GetCurves(ResponseCurve[] responseCurves, PhoenixRange selectedRange)
        {
            // The label lambda ignores its point argument, so every point gets the same localized
            // unaided-spectrum text.
            return GetAreaCurves(responseCurves, selectedRange, point => "String.FittingGraph.CurveLabel.UnaidedSpectrum".GetString(Locale), null);
        }
    }
}
