/*
 * Fills the InputSourceGlobal register unit with fixed stream settings, except TvStreamLoudness,
 * which ShouldApplyPediatricPrescription raises to Plus3dB and otherwise leaves at Default.
 */
using Syrora.AudiologyService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeInputSourceGlobal : IPrescribeUnit
    {
        private const int ChildNumberOfMonths = 216; // = 18*12

        private IQueryFeatureTogglesConfiguration featureToggles;

        [ImportingConstructor]
        public PrescribeInputSourceGlobal(IQueryFeatureTogglesConfiguration featureToggles)
        {
            this.featureToggles = featureToggles;
        }

        public string ProdRegsUnitName
        {
            get { return "InputSourceGlobal"; }
        }

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            ProdRegsUnit unitResult = new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName])
            {
                ["StreamBalance", false] = "Minus3dB",
                ["MfiStreamLoudness", false] = "Default",
                ["TvStreamLoudness", false] = ShouldApplyPediatricPrescription(prescribeContext) ? "Plus3dB" : "Default",
                ["RemoteMicStreamLoudness", true] = "Default",
            }.ToProdRegsUnit();

            return unitResult;
        }

        /// <summary>
        /// True only when the SpeechbasedAutophone toggle is on and the patient is under the month
        /// limit. At 215 months this gives Plus3dB and at 216 it gives Default. With the toggle off
        /// the age is never read.
        /// </summary>
        private bool ShouldApplyPediatricPrescription(IPrescribeContext prescribeContext)
        {
            return featureToggles.IsEnabled(FeatureName.SpeechbasedAutophone) &&
                   prescribeContext.ClinicalPatient.AgeInMonths < ChildNumberOfMonths;
        }
    }
}
