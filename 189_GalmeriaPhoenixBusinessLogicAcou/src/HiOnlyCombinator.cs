/*
 * Combinator that ignores the vent path. Both directions return the instrument or output signal
 * object itself, unchanged and with its name kept.
 */
namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    internal class HiOnlyCombinator : IVentHiCombinator
    {
        public AcousticalSignal CalculateForward(AcousticalSignal ventSignal, AcousticalSignal hiSignal)
        {
            return hiSignal;
        }

        public AcousticalSignal CalculateReverse(AcousticalSignal ventSignal, AcousticalSignal outputSignal)
        {
            return outputSignal;
        }
    }
}
