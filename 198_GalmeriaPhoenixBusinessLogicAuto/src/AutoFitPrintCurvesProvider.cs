/*
 * Builds the printable curves for one ear after a real-ear procedure. GetPrintCurves dispatches on
 * the procedure and reads the side's stored print data from the patient. For AutoFit it produces a
 * fixed grid of input level by curve type. Each cell gets a level value, falling back to 50, 65 or
 * 80 when none is stored, and a spectrum picked from the print data by curve type and response
 * type, then smoothed onto a print grid. A missing patient or missing data yields curves with null
 * spectra rather than an error.
 */
namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine
{
    using Galmeria.Phoenix;
    using Galmeria.Phoenix.BusinessLogic;
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using System.Linq;
    using Galmeria.Phoenix.BusinessLogic.AutoFit;
    using Galmeria.Phoenix.Composition;
    using Syrora.MpConfig;

    [Export(typeof(IAutoFitPrintCurvesProvider), IsSingleton = true)]
    public partial class AutoFitPrintCurvesProvider : IAutoFitPrintCurvesProvider
    {
        /// <summary>
        /// Wrapped in Lazy so the constants model is resolved only when Constants is first read,
        /// not when the singleton is constructed.
        /// </summary>
        private readonly Lazy<IQueryConstantsModel> constants;

        [ImportingConstructor]
        public AutoFitPrintCurvesProvider(Lazy<IQueryConstantsModel> constants)
        {
            this.constants = constants;
        }

        /// <summary>
        /// Re-queried on every read; both smoothing decisions in this class compare spectrum length
        /// against it.
        /// </summary>
        private int SpectrumLengthThresholdForSmoothing => SmoothingCalculator.SpectrumLengthThresholdForSmoothing();

        /// <summary>
        /// Any procedure other than AutoFit or Speechmapping throws ArgumentOutOfRangeException.
        /// The other two branches never throw for a null patient.
        /// </summary>
        public AutoFitPrintCurve[] GetPrintCurves(ClinicalPatient clinicalPatient, RemProcedure remProcedure, StrictSide side, ResponseType responseType)
        {
            switch (remProcedure)
            {
                case RemProcedure.AutoFit:
                    // A null patient short-circuits the chain to null. The AutoFit branch then
                    // still returns the full curve set, with null spectra and default input
                    // levels.
                    var autoFitPrintData = clinicalPatient?.AutoFitPrintData.Value(side);
                    return GetInsertionGainPrintCurvesFromClientData(autoFitPrintData, side, responseType);
                case RemProcedure.Speechmapping:
                    var speechmappingPrintData = clinicalPatient?.SpeechmappingPrintData?.Value(side);
                    return GetSpeechmappingPrintCurvesFromClientData(speechmappingPrintData, side, responseType);
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(remProcedure), $"Unsupported {nameof(RemProcedure)}: {remProcedure}");
            }
        }

        private IQueryConstantsModel Constants => this.constants.Value;

        /// <summary>
        /// Always returns nine curves, ordered by level and then by type. For example, index 4 is
        /// the Medium REAGManualMeasurement curve. A curve whose data is absent keeps its slot with
        /// a null Spectrum.
        /// </summary>
        private AutoFitPrintCurve[] GetInsertionGainPrintCurvesFromClientData(AutoFitPrintData autoFitPrintData, StrictSide side, ResponseType responseType)
        {
            var inputLevels = new[] { AutoFitInputLevel.Low, AutoFitInputLevel.Medium, AutoFitInputLevel.High };
            var curveTypes = new[] { CurveType.REAGTarget, CurveType.REAGManualMeasurement, CurveType.REAGMeasurement };

            List<AutoFitPrintCurve> curves = new List<AutoFitPrintCurve>();
            foreach (var inputLevel in inputLevels)
            {
                foreach (var curveType in curveTypes)
                {
                    curves.Add(new AutoFitPrintCurve
                    {
                        InputLevel = GetInputLevelValue(autoFitPrintData, curveType, inputLevel),
                        CurveType = curveType,
                        Spectrum = GetSpectrumFromPrintData(curveType, responseType, inputLevel, autoFitPrintData),
                        Side = side,
                    });
                }
            }

            return curves.ToArray();
        }

        /// <summary>
        /// Maps each curve type and response type pair to a stored spectrum for the given level.
        /// Only GainAndFaceplate and FaceplateOnly are accepted; any other response type throws
        /// ArgumentException. FaceplateOnly measurements return the measured output fields
        /// directly. GainAndFaceplate measurements return a stored insertion gain record.
        /// </summary>
        private Spectrum GetSpectrumFromPrintData(CurveType curveType, ResponseType responseType, AutoFitInputLevel inputLevel, AutoFitPrintData data)
        {
            Spectrum spectrum = null;

            if (curveType == CurveType.REAGTarget && responseType == ResponseType.GainAndFaceplate)
            {
                switch (inputLevel)
                {
                    case AutoFitInputLevel.Low:
                        spectrum = data?.REAGTargetLow;
                        break;
                    case AutoFitInputLevel.Medium:
                        spectrum = data?.REAGTarget;
                        break;
                    case AutoFitInputLevel.High:
                        spectrum = data?.REAGTargetHigh;
                        break;
                }
            }
            else if (curveType == CurveType.REAGTarget && responseType == ResponseType.FaceplateOnly)
            {
                switch (inputLevel)
                {
                    case AutoFitInputLevel.Low:
                        spectrum = data?.REAGTargetResponseLow;
                        break;
                    case AutoFitInputLevel.Medium:
                        spectrum = data?.REAGTargetResponse;
                        break;
                    case AutoFitInputLevel.High:
                        spectrum = data?.REAGTargetResponseHigh;
                        break;
                }
            }
            else if (curveType == CurveType.REAGManualMeasurement && responseType == ResponseType.FaceplateOnly)
            {
                spectrum = GetMeasuredManualReag(data, inputLevel);
            }
            else if (curveType == CurveType.REAGMeasurement && responseType == ResponseType.FaceplateOnly)
            {
                spectrum = GetMeasuredAutomaticReag(data, inputLevel);
            }
            else if (curveType == CurveType.REAGMeasurement && responseType == ResponseType.GainAndFaceplate)
            {
                // Prefers the stored insertion gain after adjustment. SingleOrDefault throws if
                // more than one matches; a null record leaves the curve null.
                spectrum = data?.AfterAdjustment?.OfLevel(inputLevel).OfType(AutoFitSpectrumType.REAG)?.InsertionGain().SingleOrDefault()?.Spectrum;
                // No stored after-adjustment insertion gain, so one is derived by subtracting the
                // unaided gain measurement from the measured automatic output. This happens only
                // when both are present; otherwise the curve stays null.
                if (spectrum == null)
                {
                    var unaidedGain = data?.REUGMeasurement;
                    var aidedSpectrum = GetMeasuredAutomaticReag(data, inputLevel);
                    if (aidedSpectrum != null && unaidedGain != null)
                    {
                        spectrum = aidedSpectrum;
                        spectrum.Subtract(unaidedGain);
                    }
                }
            }
            else if (curveType == CurveType.REAGManualMeasurement && responseType == ResponseType.GainAndFaceplate)
            {
                // Manual measurements have no fallback: without exactly one matching manual REAG
                // insertion gain record, the curve is null. More than one match makes
                // SingleOrDefault throw.
                spectrum = data?.Manual?.OfLevel(inputLevel).OfType(AutoFitSpectrumType.REAG)?.InsertionGain().SingleOrDefault()?.Spectrum;
            }
            else
            {
                throw new System.ArgumentException("Invalid argument combination curveType responseType inputLevel data");
            }

            // A null spectrum is returned as is, so a missing curve never reaches the smoothing
            // calculator.
            if (spectrum != null)
            {
                if (curveType != CurveType.REAGTarget || responseType != ResponseType.FaceplateOnly)
                {
                    // Spectra longer than the threshold are interpolated and smoothed on their own
                    // frequencies. Shorter or equal ones are cosine-interpolated onto the standard
                    // specification frequencies, which can change their point count.
                    spectrum = spectrum.Values.Length > this.SpectrumLengthThresholdForSmoothing
                        ? Smooth(spectrum, ProcessingMethod.InterpolateSmoothing)
                        : Smooth(spectrum, ProcessingMethod.CosineInterpolation);
                }
            }


            return spectrum;
        }

        /// <summary>
        /// Applies the long-spectrum path only to REAR spectra above the threshold. Every other
        /// type or length, including REAR at or below it, takes cosine interpolation.
        /// </summary>
        private Spectrum CalculatePrintCurveSpectrum(AutoFitSpectrumType spectrumType, Spectrum spectrum)
        {
            if (spectrumType == AutoFitSpectrumType.REAR && (spectrum.Values.Length > this.SpectrumLengthThresholdForSmoothing))
            {
                return Smooth(spectrum, ProcessingMethod.InterpolateSmoothing);
            }
            return Smooth(spectrum, ProcessingMethod.CosineInterpolation);
        }

        /// <summary>
        /// Maps the chosen method onto the smoothing calculator; any other ProcessingMethod value
        /// throws ArgumentException.
        /// </summary>
        private Spectrum Smooth(Spectrum spectrum, ProcessingMethod processingMethod) => processingMethod switch
        {
            ProcessingMethod.CosineInterpolation => SmoothingCalculator.CosineInterpolation(spectrum, AudiologicalConstants.StandardSpecificationFrequencies),
            ProcessingMethod.InterpolateSmoothing => SmoothingCalculator.InterpolateAndSmooth(spectrum, spectrum.Frequencies),
            _ => throw new ArgumentException("Unexpected processing method", nameof(processingMethod)),
        };

        /// <summary>
        /// Returns the automatically measured aided output for the level, or null when the data is
        /// null or the level is not Low, Medium or High.
        /// </summary>
        private Spectrum GetMeasuredAutomaticReag(AutoFitPrintData data, AutoFitInputLevel inputLevel)
        {
            switch (inputLevel)
            {
                case AutoFitInputLevel.Low:
                    return data?.REAGMeasuredLowOutput;
                case AutoFitInputLevel.Medium:
                    return data?.REAGMeasuredOutput;
                case AutoFitInputLevel.High:
                    return data?.REAGMeasuredHighOutput;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Manual counterpart of GetMeasuredAutomaticReag, with the same null results.
        /// </summary>
        private Spectrum GetMeasuredManualReag(AutoFitPrintData data, AutoFitInputLevel inputLevel)
        {
            switch (inputLevel)
            {
                case AutoFitInputLevel.Low:
                    return data?.REAGManualMeasuredLowOutput;
                case AutoFitInputLevel.Medium:
                    return data?.REAGManualMeasuredOutput;
                case AutoFitInputLevel.High:
                    return data?.REAGManualMeasuredHighOutput;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Looks up the stored level for the curve type and treats zero as not stored. For example,
        /// a Medium manual curve with REAGManualInputLevel 0 prints at 65. Curve types other than
        /// the three in the grid throw.
        /// </summary>
        private int GetInputLevelValue(AutoFitPrintData data, CurveType curveType, AutoFitInputLevel inputLevel)
        {
            var currentInputLevel = 0;
            switch (curveType)
            {
                case CurveType.REAGTarget:
                    {
                        currentInputLevel = GetTargetInputLevelValue(data, inputLevel);
                    }

                    break;
                case CurveType.REAGManualMeasurement:
                    {
                        currentInputLevel = GetManualInputLevelValue(data, inputLevel);
                    }

                    break;
                case CurveType.REAGMeasurement:
                    {
                        currentInputLevel = GetAutomaticInputLevelValue(data, inputLevel);
                    }

                    break;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(curveType), $"Unsupported {nameof(CurveType)}: {curveType}");
            }

            if (currentInputLevel == 0)
            {
                currentInputLevel = GetDefaultInputLevelValue(inputLevel);
            }

            return currentInputLevel;
        }

        /// <summary>
        /// A null data object or an unknown level gives 0, which the caller then replaces with the
        /// default.
        /// </summary>
        private static int GetAutomaticInputLevelValue(AutoFitPrintData data, AutoFitInputLevel inputLevel)
        {
            return inputLevel switch
            {
                AutoFitInputLevel.Low => data?.REAGInputLevelLow ?? 0,
                AutoFitInputLevel.Medium => data?.REAGInputLevel ?? 0,
                AutoFitInputLevel.High => data?.REAGInputLevelHigh ?? 0,
                _ => 0
            };
        }

        private static int GetManualInputLevelValue(AutoFitPrintData data, AutoFitInputLevel inputLevel)
        {
            return inputLevel switch
            {
                AutoFitInputLevel.Low => data?.REAGManualInputLevelLow ?? 0,
                AutoFitInputLevel.Medium => data?.REAGManualInputLevel ?? 0,
                AutoFitInputLevel.High => data?.REAGManualInputLevelHigh ?? 0,
                _ => 0
            };
        }

        /// <summary>
        /// Target curves take the automatic measurement level and fall back to the manual one. For
        /// example, automatic 0 and manual 55 gives 55. When both are 0, the result is 0 and
        /// GetInputLevelValue substitutes the default.
        /// </summary>
        private static int GetTargetInputLevelValue(AutoFitPrintData data, AutoFitInputLevel inputLevel)
        {
            var manualInputLevel = GetManualInputLevelValue(data, inputLevel);
            var automaticInputLevel = GetAutomaticInputLevelValue(data, inputLevel);
            if (automaticInputLevel == 0)
            {
                automaticInputLevel = manualInputLevel;
            }

            return automaticInputLevel;
        }

        /// <summary>
        /// Defaults of 50, 65 and 80 for Low, Medium and High. Any other level returns 0, which
        /// GetInputLevelValue passes through unchanged.
        /// </summary>
        private static int GetDefaultInputLevelValue(AutoFitInputLevel inputLevel)
        {
            switch (inputLevel)
            {
                case AutoFitInputLevel.Low:
                    return 50;
                case AutoFitInputLevel.Medium:
                    return 65;
                case AutoFitInputLevel.High:
                    return 80;
                default:
                    return 0;
            }
        }

    }
}
