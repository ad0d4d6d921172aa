namespace Galmeria.Phoenix
{
    public static partial class SpectrumExtensions
    {
        /// <summary>
        /// The values at the given frequencies, interpolated and extrapolated as asked.
        /// </summary>
        public static IEnumerable<double> GetValues(this Spectrum spectrum, InterpolationMethod interpolationMethod, ExtrapolationMethod extrapolationMethod, double[] frequencies)
        {
            return frequencies.Select(frequency => spectrum.GetValue(frequency, interpolationMethod, extrapolationMethod));
        }
    }
}
