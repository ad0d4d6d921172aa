using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class SpectrumBandExtensions
    {
        /// <summary>
        /// Peak value of the spectrum in each band: band i runs from crossover frequency i to crossover
        /// frequency i + 1 (both included) and is given at center frequency i. An empty band takes the
        /// value interpolated linearly at its center frequency, flat beyond the spectrum's ends.
        /// </summary>
        internal static Spectrum GetPeakInBands(this Spectrum spectrum, double[] centerFrequencies, IEnumerable<double> crossoverFrequencies)
        {
            var limits = crossoverFrequencies.ToArray();
            var values = new double[centerFrequencies.Length];
            for (var i = 0; i < centerFrequencies.Length; i++)
            {
                var inBand = spectrum.Frequencies
                    .Select((frequency, index) => (frequency, index))
                    .Where(p => p.frequency >= limits[i] && p.frequency <= limits[i + 1])
                    .Select(p => spectrum.Values[p.index])
                    .ToArray();
                values[i] = inBand.Length > 0 ? inBand.Max() : InterpolateAt(spectrum, centerFrequencies[i]);
            }

            return new Spectrum { Frequencies = centerFrequencies, Values = values };
        }

        private static double InterpolateAt(Spectrum spectrum, double frequency)
        {
            var frequencies = spectrum.Frequencies;
            if (frequency <= frequencies[0])
            {
                return spectrum.Values[0];
            }

            for (var i = 1; i < frequencies.Length; i++)
            {
                if (frequency <= frequencies[i])
                {
                    var fraction = (frequency - frequencies[i - 1]) / (frequencies[i] - frequencies[i - 1]);
                    return spectrum.Values[i - 1] + fraction * (spectrum.Values[i] - spectrum.Values[i - 1]);
                }
            }

            return spectrum.Values[frequencies.Length - 1];
        }
    }
}
