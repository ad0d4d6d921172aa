/*
 * Combines two acoustical signals bin by bin on a decibel scale, and resamples a signal onto new
 * frequencies. AddPower and SubtractPower turn each pair of levels into linear power, add or
 * subtract them, and convert the result back to dB. The result keeps the first signal's unit,
 * environment and frequency grid, and its phases are empty.
 */
using System;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    internal static class AcousticalSignalExtensions
    {
        internal static AcousticalSignal AddPower(this AcousticalSignal signal1, AcousticalSignal signal2)
        {
            PhaseSpectrum s1 = signal1.Values;
            PhaseSpectrum s2 = signal2.Values;

            // Zip stops at the shorter array, and s2's frequencies are never checked against s1's.
            // For example, 60 dB plus 60 dB gives 10*log10(2*10^6), about 63.0 dB.
            var phaseSpectrum =
                new PhaseSpectrum
                {
                    Frequencies = s1.Frequencies,
                    Values = s1.Values
                                .Zip(s2.Values, (v1, v2) => 10 * Math.Log10(Math.Pow(10, v1 / 10) + Math.Pow(10, v2 / 10)))
                                .ToArray(),
                    Phases = Array.Empty<double>()
                };
            var result = new AcousticalSignal { Unit = signal1.Unit, EnvironmentType = signal1.EnvironmentType, Values = phaseSpectrum };
            return result;
        }

        internal static AcousticalSignal SubtractPower(this AcousticalSignal signal1, AcousticalSignal signal2)
        {
            PhaseSpectrum s1 = signal1.Values;
            PhaseSpectrum s2 = signal2.Values;

            // Each first level becomes max(v1, v2) + 0.1 dB, so the linear difference stays
            // positive and Log10 stays finite. For example, 70 against 70 gives 10*log10(10^7.01 -
            // 10^7), about 53.7 dB.
            var valuesCases = s1.Values.Zip(s2.Values, (v1, v2) => Math.Max(v1, v2) + 0.1);
            var phaseSpectrum =
                new PhaseSpectrum
                {
                    Frequencies = s1.Frequencies,
                    Values = valuesCases.Zip(s2.Values, (v1, v2) => 10 * Math.Log10(Math.Pow(10, v1 / 10) - Math.Pow(10, v2 / 10))).ToArray(),
                    Phases = Array.Empty<double>()
                };
            var result = new AcousticalSignal { Unit = signal1.Unit, EnvironmentType = signal1.EnvironmentType, Values = phaseSpectrum };
            return result;
        }

        /// <summary>
        /// Builds the result with the copy constructor and replaces only Values with the resampled
        /// spectrum.
        /// </summary>
        internal static AcousticalSignal ASToFrequencies(this AcousticalSignal signal, double[] frequencies)
        {
            var result = new AcousticalSignal(signal) { Values = signal.Values.ToFrequencies(frequencies) };
            return result;
        }
    }
}
