/*
 * Adapts PhaseSpectrum data to a wanted frequency grid and fills it from complex values. Grids are
 * matched through DoubleComparer, and the input instance is returned unchanged when they already
 * agree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Numerics;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    internal static class LocalPhaseSpectrumExtensions
    {
        /// <summary>
        /// When no resampling is needed, the same instance comes back, so a change to the result
        /// also changes the input.
        /// </summary>
        internal static PhaseSpectrum ToFrequencies(this PhaseSpectrum spectrum, double[] frequencies)
        {
            if (spectrum.Frequencies.SequenceEqual(frequencies, new DoubleComparer(1)))
            {
                return spectrum;
            }
            return PhaseSpectrumExtensions.ToFrequencies(spectrum, frequencies);
        }

        /// <summary>
        /// Keeps only the points whose frequency matches a requested one. Both lists are walked
        /// forward together, so each must be in ascending order. For example, spectrum {250, 500,
        /// 1000} with requested {500, 750, 1000} passes 250, matches 500, stops at 1000 for 750,
        /// then matches 1000, giving {500, 1000}.
        /// </summary>
        internal static PhaseSpectrum IntersectByFrequency(this PhaseSpectrum phaseSpectrum, ReadOnlyCollection<double> intersectFrequencies, DoubleComparer doubleComparer = null)
        {
            if (intersectFrequencies == null)
            {
                throw new ArgumentNullException("intersectFrequencies", "The array of frequencies to intersect with cannot be null");
            }
            if (doubleComparer is null)
            {
                doubleComparer = new DoubleComparer(1);
            }
            // This shortcut uses DoubleComparer(1) whatever comparer was passed in.
            if (phaseSpectrum.Frequencies.SequenceEqual(intersectFrequencies, new DoubleComparer(1)))
            {
                return phaseSpectrum;
            }
            List<double> values = new List<double>();
            List<double> phases = new List<double>();
            List<double> frequencies = new List<double>();
            bool hasPhases = phaseSpectrum.Phases != null && phaseSpectrum.Phases.Any();
            int index = 0;
            for (int i = 0; i < intersectFrequencies.Count(); i++)
            {
                var value = intersectFrequencies[i];
                for (; index < phaseSpectrum.Frequencies.Count(); index++)
                {
                    var spectrumFrequency = phaseSpectrum.Frequencies[index];
                    int comparison = doubleComparer.Compare(value, spectrumFrequency);
                    // The cursor is not advanced on a match or an overshoot, so the next requested
                    // frequency resumes from the same point.
                    if (comparison <= 0)
                    {
                        if (comparison < 0) { break; }
                        frequencies.Add(spectrumFrequency);
                        values.Add(phaseSpectrum.Values[index]);
                        if (!hasPhases) { break; }
                        phases.Add(phaseSpectrum.Phases[index]);
                        break;
                    }
                }
            }
            // Phases stay null in the result when the input had none.
            return new PhaseSpectrum
            {
                Frequencies = frequencies.ToArray(),
                Values = values.ToArray(),
                Phases = hasPhases ? phases.ToArray() : null
            };
        }

        /// <summary>
        /// Overwrites the given spectrum and returns it. Magnitude becomes 20*log10 dB and phase is
        /// converted from radians to degrees; for example, magnitude 10 and phase π/2 give 20 dB
        /// and 90°. A zero magnitude gives negative infinity. Lengths follow complexSpectrum, and
        /// frequencies is not checked against it.
        /// </summary>
        internal static PhaseSpectrum SetValues(this PhaseSpectrum spectrum, Complex[] complexSpectrum, double[] frequencies)
        {
            int count = complexSpectrum.Count();
            double[] values = new double[count];
            double[] phases = new double[count];
            for (int i = 0; i < count; i++)
            {
                Complex complex = complexSpectrum[i];
                values[i] = 20.0 * Math.Log10(complex.Magnitude);
                phases[i] = complex.Phase * (180.0 / Math.PI);
            }
            spectrum.Frequencies = frequencies;
            spectrum.Values = values;
            spectrum.Phases = phases;
            return spectrum;
        }

        internal static bool HasPhases(this PhaseSpectrum spectrum)
        {
            return spectrum.Phases != null && spectrum.Phases.Count() != 0;
        }
    }
}
