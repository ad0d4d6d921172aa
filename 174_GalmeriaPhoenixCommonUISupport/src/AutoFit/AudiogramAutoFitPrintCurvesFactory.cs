/*
 * Base for print-curve factories that show one audiogram curve with markers. Subclasses choose the
 * curve type. GetCurves keeps only the first curve the base factory produces and adds the
 * audiogram's markers to it.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public abstract class AudiogramAutoFitPrintCurvesFactory : AutoFitPrintCurvesFactory
    {
        private readonly Audiogram audiogram;

        protected AudiogramAutoFitPrintCurvesFactory(string locale, Audiogram audiogram) : base(locale)
        {
            this.audiogram = audiogram;
        }

        public override bool DisplayMarkers => true;

        public override IEnumerable<Curve> GetCurves(AutoFitPrintCurve[] responseCurves)
        {
            // Any further curves of the same type are dropped. If no curve has a usable spectrum,
            // the method yields nothing.
            Curve audiogramCurve = base.GetCurves(responseCurves).ToArray().FirstOrDefault();
            if (audiogramCurve != null)
            {
                AudiogramCurveHelper.AddMarkersToAudiogramCurve(audiogramCurve, audiogram);
                yield return audiogramCurve;
            }
        }
    }
}
