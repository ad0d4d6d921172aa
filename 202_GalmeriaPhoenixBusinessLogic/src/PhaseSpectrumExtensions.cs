using System;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic
{
    public static class PhaseSpectrumExtensions
    {
        public static PhaseSpectrum Copy(this PhaseSpectrum source)
        {
            // Deep copy of all arrays; null phases stay null.
            return new PhaseSpectrum
            {
                Frequencies = CopyArray(source.Frequencies),
                Values = CopyArray(source.Values),
                Phases = source.Phases != null ? CopyArray(source.Phases) : null
            };
        }

        /// <summary>
        /// Only magnitudes are converted; frequencies and phases are copied unchanged.
        /// </summary>
        public static PhaseSpectrum DecibelToLinear(this PhaseSpectrum source)
        {
            return new PhaseSpectrum
            {
                Frequencies = CopyArray(source.Frequencies),
                Values = source.Values.Select(Galmeria.Phoenix.SpectrumExtensions.DecibelToLinear).ToArray(),
                Phases = source.Phases != null ? CopyArray(source.Phases) : null
            };
        }

        public static void ExtendLimits(this PhaseSpectrum spectrum, double first, double last)
        {
            // Changing the frequency grid makes the phases no longer line up, so they are cleared.
            SpectrumExtensions.ExtendLimits(spectrum, first, last);
            spectrum.Phases = Array.Empty<double>();
        }

        /// <summary>
        /// Inserts a value into the given spectrum. If the value already exist it is overridden.
        /// </summary>
        /// <param name="frequency">Frequency within the sepctrums frequency range</param>
        /// <param name="value">Value</param>
        public static void InsertValue(this PhaseSpectrum spectrum, double frequency, double value)
        {
            // The inserted point has no phase, so all phases are dropped to keep the arrays
            // consistent.
            SpectrumExtensions.InsertValue(spectrum, frequency, value);
            spectrum.Phases = Array.Empty<double>();
        }

        public static PhaseSpectrum LinearToDecibel(this PhaseSpectrum source)
        {
            return new PhaseSpectrum
            {
                Frequencies = CopyArray(source.Frequencies),
                Values = source.Values.Select(SpectrumExtensions.LinearToDecibel).ToArray(),
                Phases = source.Phases != null ? source.Phases.Copy() : null
            };
        }

        /// <summary>
        /// Maps a spectrum to new frequencies using linear interpolation.
        /// </summary>
        /// <param name="spectrum">Input spectrum, must be linearly distributed</param>
        /// <param name="frequencies">New frequencies, must span at least the same range as the input spectrum</param>
        /// <returns>The interpolated spectrum</returns>
        public static PhaseSpectrum ToFrequencies(this PhaseSpectrum spectrum, double[] frequencies)
        {
            // The frequencies array is used as given, not copied; phases are dropped because they
            // are not interpolated.
            return new PhaseSpectrum
            {
                Frequencies = frequencies,
                Values = spectrum.GetValues(frequencies).ToArray(),
                Phases = Array.Empty<double>()
            };
        }

        /// <summary>
        /// Copies a list of doubles.
        /// This list may be large, so a "by the book" for loop doesn't suffice.
        /// </summary>
        private static double[] CopyArray(double[] doubleArray)
        {
            // copying the array to avoid possible side effects that were found during development
            var newSpectrum = new double[doubleArray.Length];
            // BlockCopy counts bytes, so length times 8 bytes per double; e.g. 512 values copy
            // 4096 bytes.
            Buffer.BlockCopy(doubleArray, 0, newSpectrum, 0, doubleArray.Length * 8);
            return newSpectrum;
        }
    }
}
