/*
 * Prepares arrays of Verifit measurement results and always returns new arrays of copies, leaving
 * the input untouched. ConvertMpoLevels keeps every entry, but renames any input level key that
 * ClfsConfiguration classes as an MPO measurement to the single key "Mpo". FilterOutOnlyTargets
 * drops entries whose curves are all target spectra. A null input to either method gives null.
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    using System.Collections.Generic;
    using System.Linq;

    internal static class VerifitMeasurementResultExtensions
    {
        public static VerifitMeasurementResult[] ConvertMpoLevels(this VerifitMeasurementResult[] measurements)
        {
            if (measurements == null)
            {
                return null;
            }

            var converted = new VerifitMeasurementResult[measurements.Length];

            for (int index = 0; index < measurements.Length; index++)
            {
                // The entry is copied before its key is changed, so the caller's array entries
                // keep their original keys.
                var measurement = measurements[index].Copy();

                if (ClfsConfiguration.IsMpoMeasurement(measurement.InputLevelKey))
                {
                    measurement.InputLevelKey = "Mpo";
                }

                converted[index] = measurement;
            }

            return converted;
        }

        public static VerifitMeasurementResult[] FilterOutOnlyTargets(this VerifitMeasurementResult[] measurementResults)
        {
            if (measurementResults == null)
            {
                return null;
            }

            var filtered = new List<VerifitMeasurementResult>();

            foreach (var measurementResult in measurementResults)
            {
                if (!ContainsOnlyTargets(measurementResult))
                {
                    filtered.Add(measurementResult.Copy());
                }
            }

            // Returns an empty array, not null, when every entry is dropped.
            return filtered.ToArray();
        }

        static bool ContainsOnlyTargets(this VerifitMeasurementResult measurementResult)
        {
            var targetSpectrumTypes = new[]
            {
                VerifitSpectrumType.Target,
                VerifitSpectrumType.TargetCorrected
            };

            // All returns true for an empty Measurements collection, so a result with no curves
            // counts as targets-only and is filtered out.
            return measurementResult.Measurements.All(c => targetSpectrumTypes.Contains(c.SpectrumType));
        }
    }
}
