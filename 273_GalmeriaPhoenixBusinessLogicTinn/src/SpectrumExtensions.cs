using System;

namespace Galmeria.Phoenix.BusinessLogic.TinnitusEngine
{
    public static class SpectrumExtensions
    {
        /// <summary>
        /// Copies the inherit spectrum values from <paramref name="source"/> to a new double[] array, which values for each of the frequencies in <paramref name="targetFrequencies"/>
        /// will be inerhited by doing a linear interpolation.
        /// </summary>
        /// <param name="source">The source spectrum to copy values from.</param>
        /// <param name="targetFrequencies">The target frequencies to interpolate the source spectrum on.</param>
        /// <param name="interpolationMethod">Interpolating between values.</param>
        /// <param name="extrapolationMethod">Extrapolating from values.</param>
        /// <returns>An array of <paramref name="targetFrequencies"/> containing inherited values by doing a linear interpolation.</returns>
        /// <remarks>Leaves lower or upper frequency extensions to the source spectrum, by returning the lower / upper source spectrum value.</remarks>
        public static double[] Interpolate(this Spectrum source, double[] targetFrequencies, Galmeria.Phoenix.SpectrumExtensions.InterpolationMethod interpolationMethod = Galmeria.Phoenix.SpectrumExtensions.InterpolationMethod.Linear, Galmeria.Phoenix.SpectrumExtensions.ExtrapolationMethod extrapolationMethod = Galmeria.Phoenix.SpectrumExtensions.ExtrapolationMethod.None)
        {
            // Both the frequencies and the values of the spectrum must be present.
            if (source?.Frequencies == null || source.Values == null)
            {
                throw new ArgumentNullException(nameof(source), "Source spectrum is null!");
            }

            // An empty target list is rejected as well as a null one, so the result always has at
            // least one element.
            if (targetFrequencies.IsNullOrEmpty())
            {
                throw new ArgumentNullException(nameof(targetFrequencies), "Target frequencies are null or empty");
            }

            var len = targetFrequencies.Length;
            var d = new double[len];

            for (var i = 0; i < len; i++)
            {
                // Each target frequency is read on its own, so the order of the targets does not
                // matter and duplicates are allowed.
                d[i] = source.GetValue(targetFrequencies[i], interpolationMethod, extrapolationMethod);
            }

            return d;
        }
    }
}
