/*
 * Resamples an output signal: it resamples both its nested input signal and its own Values to the
 * given frequencies. A null InputSignal throws when its members are read.
 */
namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    internal static class HearingInstrumentOutputSignalExtensions
    {
        internal static HearingInstrumentOutputSignal HIOSToFrequencies(this HearingInstrumentOutputSignal hiOutputSignal, double[] frequencies)
        {
            return new HearingInstrumentOutputSignal(hiOutputSignal) { InputSignal = hiOutputSignal.InputSignal.HIISToFrequencies(frequencies), Values = hiOutputSignal.Values.ToFrequencies(frequencies) };
        }
    }
}
