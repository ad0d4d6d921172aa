/*
 * Produces the "Gain" unit from the end-step gain result, which it obtains through the context's
 * GetOrPrescribe. When the adaptation step is OrientationRegulationInSituGain, the result goes to
 * the adaptation manager for correction. In every other step the result is returned unchanged.
 */
#nullable enable
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeGain : IPrescribeUnit
    {
        private readonly IPrescribeUnit prescribeEndStepGain;
        private readonly IAdaptationManager adaptationManager;

        [ImportingConstructor]
        public PrescribeGain([Instance("EndStepGain")] IPrescribeUnit prescribeEndStepGain, IAdaptationManager adaptationManager) {

            this.prescribeEndStepGain = prescribeEndStepGain;
            this.adaptationManager = adaptationManager;
        }
        public string ProdRegsUnitName => "Gain";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            var prescribe = prescribeContext.GetOrPrescribe(prescribeEndStepGain);
            if (prescribeContext.AdaptationStep == AdaptationStep.OrientationRegulationInSituGain)
            {
                return adaptationManager.CorrectGainWithAMStep(
                    prescribe, 
                    prescribeContext);
            }
            else
                return prescribe;
        }
    }

}
