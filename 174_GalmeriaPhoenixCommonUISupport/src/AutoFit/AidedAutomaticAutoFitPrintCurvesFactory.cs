/*
 * Turns the automatic insertion-gain curves into print curves, but only for the input levels the
 * caller picked. GetCurves first drops every response curve whose input level is not in the
 * selected set. It then hands the rest to the base factory, which keeps the matching curve type
 * and turns each spectrum into graph points. Each label joins the localized automatic mode name
 * with the curve's input level.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public class AidedAutomaticAutoFitPrintCurvesFactory : AutoFitPrintCurvesFactory
    {
        /// <summary>
        /// Membership is tested with Contains. An empty array therefore removes every curve, and
        /// GetCurves yields nothing.
        /// </summary>
        private readonly int[] selectedInputLevels;

        public AidedAutomaticAutoFitPrintCurvesFactory(string locale, int[] selectedInputLevels) :
            base(locale)
        {
            this.selectedInputLevels = selectedInputLevels;
        }

        public override CurveType SourceCurveTypes => CurveType.InsertionGainAutomatic;

        public override UiCurveType UiCurveType => UiCurveType.AutoFitAidedAutomatic;

        public override IEnumerable<Curve> GetCurves(AutoFitPrintCurve[] responseCurves)
        {
            return base.GetCurves(responseCurves.Where(x => selectedInputLevels.Contains(x.InputLevel)).ToArray());
        }

        protected override string GetCurveLabel(int inputLevel, string locale = null)
        {
            string aidedAutofitAutomaticString =
                "String.FittingGraph.CurveLabel.AutoFitAidedAutomatic".GetString(locale);
            string curveLabel =
                "String.FittingGraph.CurveLabel.ResponseCurve.Format(CurveLabel.InputLevel)".GetString(locale);

            // The format string is filled with the localized mode name as the first argument and
            // the input level as the second. The base factory calls this without a locale, so
            // locale is null in that path.
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, curveLabel, aidedAutofitAutomaticString, inputLevel);
        }
    }
}
