/*
 * Resamples a hearing-instrument input signal onto a given frequency grid. It builds a new signal
 * with the copy constructor, then passes each of its four acoustical signals (main, other, front
 * and rear mic inlet) through ASToFrequencies. Any signal that is null stays null, so absent
 * channels do not throw.
 */
namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    internal static class HearingInstrumentInputSignalExtensions
    {
        internal static HearingInstrumentInputSignal HIISToFrequencies(this HearingInstrumentInputSignal hiInputSignal, double[] frequencies)
        {
            return new HearingInstrumentInputSignal(hiInputSignal) {
                MainSignal = hiInputSignal.MainSignal != null ? hiInputSignal.MainSignal.ASToFrequencies(frequencies) : null,
                OtherSignal = hiInputSignal.OtherSignal != null ? hiInputSignal.OtherSignal.ASToFrequencies(frequencies) : null,
                MicInletFront = hiInputSignal.MicInletFront != null ? hiInputSignal.MicInletFront.ASToFrequencies(frequencies) : null,
                MicInletRear = hiInputSignal.MicInletRear != null ? hiInputSignal.MicInletRear.ASToFrequencies(frequencies) : null
            };
        }
    }
}
