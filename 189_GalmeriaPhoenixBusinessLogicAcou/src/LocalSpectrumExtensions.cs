/*
 * Adds or subtracts spectrum values pairwise. Each result reuses the first spectrum's Frequencies
 * array, Zip makes it as long as the shorter Values, and the two frequency grids are not compared.
 */
using System.Linq;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    internal static class LocalSpectrumExtensions
    {
        internal static Spectrum Add(this Spectrum spectrum1, Spectrum spectrum2)
        {
            return new Spectrum
            {
                Frequencies = spectrum1.Frequencies,
                Values = spectrum1.Values.Zip(spectrum2.Values, (double v1, double v2) => v1 + v2).ToArray()
            };
        }

        internal static Spectrum Subtract(this Spectrum spectrum1, Spectrum spectrum2)
        {
            return new Spectrum
            {
                Frequencies = spectrum1.Frequencies,
                Values = spectrum1.Values.Zip(spectrum2.Values, (double v1, double v2) => v1 - v2).ToArray()
            };
        }
    }
}
