using System;
using System.Linq;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    /// <summary>
    /// Provides different methods to convert between SEUS2 and SEUS3 frequency bands 
    /// </summary>
    public static class BandDependentInterpolationHelper
    {
        /// <summary>
        /// Converts a matrix from one set of frequency bands to another using linear interpolation.
        /// </summary>
        /// <param name="sourceFrequencies">A field with the frequency values corresponding to the original values.</param>
        /// <param name="sourceValues">The field of values.</param>
        /// <param name="targetFrequencies">A field with the frequency values to interpolate between.</param>
        /// <returns>A matrix with the new interpolated values.</returns>
        public static double[][] ConvertToTargetBands(double[] sourceFrequencies, double[][] sourceValues, double[] targetFrequencies)
        {
            // Each row is interpolated on its own. Every row must have one value per source
            // frequency.
            return sourceValues.Select(row => ConvertToTargetBands(sourceFrequencies, row, targetFrequencies)).ToArray();
        }

        /// <summary>
        /// Converts a field from one set of frequency bands to another using linear interpolation.
        /// </summary>
        /// <param name="sourceFrequencies">A field with the frequency values corresponding to the original values.</param>
        /// <param name="sourceValues">The field of values.</param>
        /// <param name="targetFrequencies">A field with the frequency values to interpolate between.</param>
        /// <returns>A field with the new interpolated values.</returns>
        public static double[] ConvertToTargetBands(double[] sourceFrequencies, double[] sourceValues, double[] targetFrequencies)
        {
            // The interpolation itself is done by Spectrum.GetValues.
            return new Spectrum { Frequencies = sourceFrequencies, Values = sourceValues }.GetValues(targetFrequencies).ToArray();
        }

        /// <summary>
        /// Converts a power per band matrix from one set of frequency bands to another.
        /// </summary>
        /// <param name="sourceCrossoverFrequencies">A field with the boundary frequency values corresponding to the original PSL values.</param>
        /// <param name="sourceValues">The matrix of power per band values.</param>
        /// <param name="targetCrossoverFrequencies">A field with the frequency values to convert to.</param>
        /// <returns>A field with the new power per band values.</returns>
        public static double[][] ConvertPowerToTargetBands(double[] sourceCrossoverFrequencies, double[][] sourceValues, double[] targetCrossoverFrequencies)
        {
            return sourceValues.Select(row => ConvertPowerToTargetBands(sourceCrossoverFrequencies, row, targetCrossoverFrequencies)).ToArray();
        }

        /// <summary>
        /// Converts a power per band field from one set of frequency bands to another.
        /// </summary>
        /// <param name="sourceCrossoverFrequencies">A field with the boundary frequency values corresponding to the original PSL values.</param>
        /// <param name="sourceValues">The field of power per band values.</param>
        /// <param name="targetCrossoverFrequencies">A field with the frequency values to convert to.</param>
        /// <returns>A field with the new power per band values.</returns>
        public static double[] ConvertPowerToTargetBands(double[] sourceCrossoverFrequencies, double[] sourceValues, double[] targetCrossoverFrequencies)
        {
            // Remove the dB component of the value so that we have the stright lin values for each band
            var sourcePslLin = sourceCrossoverFrequencies.Zip(sourceCrossoverFrequencies.Skip(1), (low, high) => (Width: high - low, High: high, Low: low)).Zip(sourceValues,
                (band, value) => (Band: band, Value: Math.Pow(10, (value - (10 * Math.Log10(band.Width))) / 10)));

            // Calculate the target band boundaries (Ack too verbose, but more clear then other options)
            var targetBands = targetCrossoverFrequencies.Zip(targetCrossoverFrequencies.Skip(1), (low, high) => (High: high, Low: low));

            // Ack less readable, but fast. Resampling the data so that are same bandwidth and the combine them into one value.
            var targetValues = targetBands.Select(band => 10 * Math.Log10(sourcePslLin.Select(psl =>
                 (Math.Max(0, Math.Min(psl.Band.High, band.High) - Math.Max(psl.Band.Low, band.Low)) * psl.Value //We should only keep part of the band where it overlaps. 
                 )).Sum()));
            // Materializing here also realizes the lazy sourcePslLin sequence, which is
            // re-evaluated for every target band.
            return targetValues.ToArray();
        }

    }
}
