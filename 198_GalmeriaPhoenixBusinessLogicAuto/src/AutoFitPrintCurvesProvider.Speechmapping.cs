/*
 * Builds one side's speechmapping print curves from the aided measurements. Each input level is
 * mapped to its curve type, the measurements of the chosen spectrum type are filtered by that
 * level, and each one with a spectrum becomes a curve.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.AutoFit;

namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine
{
    public partial class AutoFitPrintCurvesProvider
    {
        /// <summary>
        /// The speechmapping print curves: the aided output measured at each input level, level
        /// by level (soft, average, loud). Missing measurements give no curve.
        /// </summary>
        private AutoFitPrintCurve[] GetSpeechmappingPrintCurvesFromClientData(SpeechmappingPrintData speechmappingPrintData, StrictSide side, ResponseType responseType)
        {
            // Only these three input levels produce curves. Measurements at any other level are
            // never read.
            var curveTypes = new Dictionary<AutoFitInputLevel, CurveType>
            {
                { AutoFitInputLevel.Low, CurveType.SpeechmappingSoft },
                { AutoFitInputLevel.Medium, CurveType.SpeechmappingAverage },
                { AutoFitInputLevel.High, CurveType.SpeechmappingLoud },
            };

            // Null print data or a null measurement list becomes an empty array, so the method
            // returns an empty array rather than null.
            var measurements = speechmappingPrintData?.AidedMeasurements ?? new AutoFitSpectrum[0];
            // GainAndFaceplate takes the insertion-gain spectra. Every other response type takes
            // the output spectra.
            var output = responseType == ResponseType.GainAndFaceplate
                ? measurements.OfType(AutoFitSpectrumType.InsertionGain)
                : measurements.OfType(AutoFitSpectrumType.Output);

            // A level can give several curves or none. Each curve's InputLevel comes from the
            // measurement's Id, not from the map key.
            return curveTypes
                .SelectMany(level => output.OfLevel(level.Key)
                    .Where(measurement => measurement.Spectrum != null)
                    .Select(measurement => new AutoFitPrintCurve
                    {
                        InputLevel = measurement.Id.InputLevelValue,
                        CurveType = level.Value,
                        Spectrum = measurement.Spectrum,
                        Side = side,
                    }))
                .ToArray();
        }
    }
}
