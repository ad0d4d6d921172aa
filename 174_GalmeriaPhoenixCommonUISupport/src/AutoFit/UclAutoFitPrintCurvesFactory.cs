/*
 * Specializes the audiogram auto-fit print curve factory for UCL curves by choosing the UCL
 * internal source and UI curve types and supplying one localized label.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
using Audiogram = Galmeria.Phoenix.CommonUI.Support.AudiogramSupport.Audiogram;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public class UclAutoFitPrintCurvesFactory : AudiogramAutoFitPrintCurvesFactory
    {
        public UclAutoFitPrintCurvesFactory(string locale, Audiogram audiogram) : base(locale, audiogram)
        {
        }

        public override CurveType SourceCurveTypes { get { return CurveType.UclInternal; } }
        public override UiCurveType UiCurveType { get { return UiCurveType.UclInternal; } }

        protected override string GetCurveLabel(int inputLevel, string locale = null)
        {
            // Every input level gets the same label, looked up through the instance's Locale
            // property.
            return "String.FittingGraph.CurveLabel.Ucl".GetString(Locale);
        }
    }
}
