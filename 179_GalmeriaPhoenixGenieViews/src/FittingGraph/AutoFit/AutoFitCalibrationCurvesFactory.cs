/*
 * Configures the shared ResponseCurvesFactory for calibration-signal curves. It pairs the
 * CalibrationSignalsCurve source type with the CalibrationSignalsCurve UI type. It supplies no
 * label function and no tooltip function.
 */
using System.Windows;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
// using Galmeria.Phoenix.BusinessLogic.StateManager;
using Galmeria.Phoenix.CommonUI.Support;
using ResponseCurve = Galmeria.Phoenix.BusinessLogic.ResponseManager.ResponseCurve;
using Point = System.Windows.Point;

namespace Galmeria.Phoenix.GenieViews.FittingGraph.AutoFit
{
    internal class AutoFitCalibrationCurvesFactory : ResponseCurvesFactory
    {
        public AutoFitCalibrationCurvesFactory(GraphConfiguration configuration,
            string locale) : base(configuration, locale)
        {
        }

        protected override System.Func<string> ResolveLabel(Galmeria.Phoenix.BusinessLogic.ResponseManager.ResponseCurve responseCurve)
        {
            // Null means no label function is provided for these curves.
            return null;
        }

        protected override System.Func<Point, string> ResolveToolTip(Galmeria.Phoenix.BusinessLogic.ResponseManager.ResponseCurve responseCurve)
        {
            // Null means no tooltip function is provided either, so no per-point text is built
            // here.
            return null;
        }

        public override UiCurveType UiCurveType => UiCurveType.CalibrationSignalsCurve;

        /// <summary>
        /// This is the response curve type that curves are taken from. UiCurveType above is the
        /// type they are shown as.
        /// </summary>
        protected override CurveType SourceCurveType => CurveType.CalibrationSignalsCurve;
    }
}
