/*
 * Turns the manually fitted insertion-gain curves into print curves, but only for the input levels
 * the caller picked. GetCurves drops every response curve whose input level is not in the selected
 * set. It passes the rest to the base factory, which keeps the matching curve type and builds the
 * graph points. Each label joins the localized manual mode name with the curve's input level.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public class AidedManualAutoFitPrintCurvesFactory : AutoFitPrintCurvesFactory
    {
        /// <summary>
        /// Membership is tested with Contains. An empty array removes every curve, so nothing is
        /// printed.
        /// </summary>
        private readonly int[] selectedInputLevels;

        public AidedManualAutoFitPrintCurvesFactory(string locale, int[] selectedInputLevels) :
            base(locale)
        {
            this.selectedInputLevels = selectedInputLevels;
        }

        public override CurveType SourceCurveTypes => CurveType.InsertionGainManualFitted;

        public override UiCurveType UiCurveType => UiCurveType.AutoFitAidedManual;

        public override IEnumerable<Curve> GetCurves(AutoFitPrintCurve[] responseCurves)
        {
            return base.GetCurves(responseCurves.Where(x => selectedInputLevels.Contains(x.InputLevel)).ToArray());
        }

        protected override string GetCurveLabel(int inputLevel, string locale = null)
        {
            string aidedAutofitAutomaticString =
                "String.FittingGraph.CurveLabel.AutoFitAidedManual".GetString(locale);
            string curveLabel =
                "String.FittingGraph.CurveLabel.ResponseCurve.Format(CurveLabel.InputLevel)".GetString(locale);

            // The first format argument is the localized manual mode name and the second is the
            // input level. The base factory passes no locale, so locale is null there.
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, curveLabel, aidedAutofitAutomaticString, inputLevel);
        }
    }
}
