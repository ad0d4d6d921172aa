/*
 * Specialises the audiogram auto-fit print curve factory for the HtlInternal curve, setting only
 * its source and UI curve types and its label.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
using Audiogram = Galmeria.Phoenix.CommonUI.Support.AudiogramSupport.Audiogram;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public class HtlAutoFitPrintCurvesFactory : AudiogramAutoFitPrintCurvesFactory
    {
        public HtlAutoFitPrintCurvesFactory(string locale, Audiogram audiogram) : base(locale, audiogram) { }

        public override CurveType SourceCurveTypes => CurveType.HtlInternal;

        public override UiCurveType UiCurveType => UiCurveType.HtlInternal;

        /// <summary>
        /// Gives one label for every input level, looked up through the Locale property.
        /// </summary>
        protected override string GetCurveLabel(int inputLevel, string locale = null)
        {
            return "String.FittingGraph.CurveLabel.HtlInternal".GetString(Locale);
        }
    }
}
