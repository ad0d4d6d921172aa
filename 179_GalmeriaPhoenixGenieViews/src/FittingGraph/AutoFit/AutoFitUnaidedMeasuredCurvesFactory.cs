/*
 * Configures the shared ResponseCurvesFactory for unaided measurement curves. It pairs the
 * UnaidedMeasurement source type with the UnaidedMeasurementCurve UI type and gives every such
 * curve the same localized label.
 */
using System.Globalization;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
// using Galmeria.Phoenix.BusinessLogic.StateManager;
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.CommonUI.PhoenixInteroperability;
using Galmeria.Phoenix.CommonUI.Support;
using ResponseCurve = Galmeria.Phoenix.BusinessLogic.ResponseManager.ResponseCurve;

namespace Galmeria.Phoenix.GenieViews.FittingGraph.AutoFit
{
    internal class AutoFitUnaidedMeasuredCurvesFactory : ResponseCurvesFactory
    {
        public AutoFitUnaidedMeasuredCurvesFactory(GraphConfiguration configuration, 
            string locale) : base(configuration, locale)
        {
        }
        
        protected override System.Func<string> ResolveLabel(Galmeria.Phoenix.BusinessLogic.ResponseManager.ResponseCurve responseCurve)
        {
            // The label is looked up each time the function runs, using the factory's Locale.
            // Format is called with no arguments, so it only resolves brace escapes such as {{ in
            // the resource text.
            return () => string.Format(CultureInfo.CurrentCulture, PhoenixStringExtension.GetString("String.AudiometricReug.CurveLabel.Rem", Locale));
        }

        public override UiCurveType UiCurveType => UiCurveType.UnaidedMeasurementCurve;

        protected override CurveType SourceCurveType => CurveType.UnaidedMeasurement;

    }
}
