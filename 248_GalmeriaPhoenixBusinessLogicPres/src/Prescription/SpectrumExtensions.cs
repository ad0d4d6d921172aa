/*
 * Samples a spectrum at a list of target frequencies, one Spectrum.GetValue call per target, so
 * the result has the same length and order as the targets.
 */
using System;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription
{
    public static class SpectrumExtensions
    {
        public static double[] Interpolate(this Spectrum source, double[] targetFrequencies,
            Galmeria.Phoenix.SpectrumExtensions.InterpolationMethod interpolationMethod = default,
            Galmeria.Phoenix.SpectrumExtensions.ExtrapolationMethod extrapolationMethod = default)
        {
            // Both the frequency array and the value array must be present; a missing source or
            // either missing array gives the same exception.
            if (source?.Frequencies == null || source.Values == null)
            {
                throw new ArgumentNullException(nameof(source), "Source spectrum is null!");
            }

            if (targetFrequencies.IsNullOrEmpty())
            {
                throw new ArgumentNullException(nameof(targetFrequencies), "Target frequencies are null or empty");
            }

            var count = targetFrequencies.Length;
            var result = new double[count];
            for (var i = 0; i < count; i++)
            {
                // The interpolation and extrapolation choices pass through unchanged; when
                // omitted, they are each enum's zero member.
                result[i] = source.GetValue(targetFrequencies[i], interpolationMethod, extrapolationMethod);
            }
            return result;
        }
    }
}
