/*
 * Turns a fitted gain map into a matrix of compression ratios per frequency band. GetTrimmer calls
 * ToMatrixTrimmer, which reads the gain, vent and RECDD product registers and folds them into one
 * corrected gain matrix. It then writes the kneepoint rows into the definition's kneepoint array,
 * and Transform reduces every row to the trimmer's bands. For each pair of neighbouring levels,
 * Transform then derives a ratio from the gain change over the kneepoint change. When logging
 * sensors are enabled, intermediate spectra and every computed cell are recorded.
 */
using System;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    /// <summary>
    /// Exported as a singleton, so one instance serves every call; per-call data stays in locals
    /// and only the optional Logging is kept.
    /// </summary>
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class CompressionTrimmerTransformation : MatrixTrimmerTransformationBase, ITrimmerTransformation, ILoggable
    {
        public ILogging Logging { get; private set; }

        public string Name => "CompressionTrimmerTransformation";
        
        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        [ImportingConstructor]
        public CompressionTrimmerTransformation(
            Syrora.MpConfig.IQueryVariabilityModel fvmModel,
            Lazy<Galmeria.Phoenix.BusinessLogic.Legalizer.ILegalizerEngine> legalizer,
            [Instance(IsOptional = true)] ILogging<CompressionTrimmerTransformation> logger = null)
            : base(fvmModel, legalizer)
        {
            // The logger is optional and stays null when none is supplied.
            Logging = logger;
        }

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            return new TrimmerState { MatrixTrimmerValue = ToMatrixTrimmer(arguments) };
        }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            return false;
        }
        
        private MatrixTrimmer ToMatrixTrimmer(TrimmerTransformationArguments arguments)
        {
            var attenuation = AttenuationHelper.GetAttenuation(arguments);
            var map = arguments.GetProdReg<MatrixDoubleProdRegs>("Map").Value;
            var recdd = arguments.GetProdReg<VectorDoubleProdRegs>("RECDD").Value;
            var appliedLinear = arguments.GetProdReg<MatrixDoubleProdRegs>("AppliedLinear").Value;
            var appliedNonLinear = arguments.GetProdReg<MatrixDoubleProdRegs>("AppliedNonLinear").Value;
            // Element-wise sum of the map, both vent compensations and attenuation, less the RECDD
            // value of the same column.
            var correctedMap = GetGainWithAppliedVentAndRECDDCompensation(map, appliedLinear, appliedNonLinear, recdd, attenuation);
            var kpMedium = arguments.GetProdReg<VectorDoubleProdRegs>("KP");

            var kneepoints = arguments.TrimmerDefinition.MatrixConfig.Kneepoints;
            // The first kneepoint row is always overwritten, so the configured array must exist
            // before any register is copied in.
            if (kneepoints == null) throw new InvalidOperationException("PR_KPLevels not found. Transformation is not possible");
            kneepoints[0] = kpMedium.Value;
            // Rows 1 to 3 are filled only when the "KpMedium" register exists, and then "KpLoud"
            // and "KpVeryLoud" are required; otherwise those rows keep their configured values.
            if (arguments.TryGetProdReg<VectorDoubleProdRegs>(out var kpLow, "KpMedium"))
            {
                kneepoints[1] = kpLow.Value;
                kneepoints[2] = arguments.GetProdReg<VectorDoubleProdRegs>("KpLoud").Value;
                kneepoints[3] = arguments.GetProdReg<VectorDoubleProdRegs>("KpVeryLoud").Value;
            }

            return Transform(arguments.TrimmerDefinition, correctedMap, kneepoints);
        }

        /// <summary>
        /// Calculates the compression ratios for the hearing aid based on the given trimmer definition, standard insertion gain values, and kneepoint levels.
        /// </summary>
        /// <param name="trimmerDefinition">The trimmer definition containing frequencies and kneepoints</param>
        /// <param name="standardInsertionGain">The standard insertion gain values for different levels</param>
        /// <param name="kpLevels">The kneepoint levels for compression</param>
        /// <returns>A MatrixTrimmer object representing the compression ratios</returns>
        private MatrixTrimmer Transform(TrimmerDefinition trimmerDefinition, double[][] standardInsertionGain,
            double[][] kpLevels)
        {
            // A single Spectrum is reused for every band reduction, with only its Values swapped
            // before each call.
            var singleSpectrum = new Spectrum { Frequencies = trimmerDefinition.MatrixConfig.ModelFrequencies };
            var spectrumsForGain = new Spectrum[standardInsertionGain.Length];
            for (int i = 0; i < spectrumsForGain.Length; i++)
            {
                singleSpectrum.Values = standardInsertionGain[i];
                spectrumsForGain[i] = TransformGainToReducedNumberOfBands(singleSpectrum, trimmerDefinition);
            }

            // Row 0 of the kneepoints is reduced on its own, as the starting lower kneepoint of
            // each band's loop.
            singleSpectrum.Values = kpLevels[0];
            var spectrumForKp = TransformGainToReducedNumberOfBands(singleSpectrum, trimmerDefinition);
            var spectrumsForKPLevels = new Spectrum[kpLevels.Length];
            for (int i = 0; i < spectrumsForKPLevels.Length; i++)
            {
                singleSpectrum.Values = kpLevels[i];
                spectrumsForKPLevels[i] = TransformGainToReducedNumberOfBands(singleSpectrum, trimmerDefinition);
            }

            if (this.Log().IsSensorEnabled("gainProdReg"))
            {
                this.Log().Sensor(spectrumsForGain, "gainProdReg");
            }
            if (this.Log().IsSensorEnabled("kpProdReg"))
            {
                this.Log().Sensor(spectrumForKp, "kpProdReg");
            }
            if (this.Log().IsSensorEnabled("kpLevels"))
            {
                this.Log().Sensor(spectrumsForKPLevels, "kpLevels");
            }

            // We need to transform from gain to CR, so the actual matrix order would be 1 (gain) less than the prodreg matrix order. 
            // matrix order -1 because the last band is redundant in the end
            var matrixOrder = standardInsertionGain.Length - 1 - 1;
            var bands = spectrumsForGain[0].Frequencies.Length;

            var result = CreatePrototype(trimmerDefinition);
            // Without configured frequencies, or when their count differs from the reduced band
            // count, the frequencies of the reduced gain are used, so the matrix columns match the
            // computed bands.
            if (result.Frequencies == null || result.Frequencies.Length != bands)
            {
                result.Frequencies = spectrumsForGain[0].Frequencies;
            }

            result.Value = new double[matrixOrder][];
            for (int k = 0; k < matrixOrder; k++)
            {
                result.Value[k] = new double[bands];
            }

            for (int i = 0; i < bands; i++)
            {
                // Each band restarts at the lowest kneepoint; the inner loop then walks up one
                // level per ratio row.
                var lowerKneepoint = spectrumForKp.Values[i];
                for (int j = 0; j < matrixOrder; j++)
                {
                    var previousKneepoint = lowerKneepoint;
                    var lowerGain = spectrumsForGain[j].Values[i];
                    var upperGain = spectrumsForGain[j + 1].Values[i];

                    // The kneepoint moves up one level, so each ratio spans kneepoint row j to row
                    // j + 1 and gain row j to row j + 1.
                    lowerKneepoint = spectrumsForKPLevels[j + 1].Values[i];
                    var kneepointRange = lowerKneepoint - previousKneepoint;
                    var gainRange = upperGain - lowerGain;

                    // Ratio = input change / output change = kneepointRange / (kneepointRange +
                    // gainRange), rounded to one decimal; for example, kneepoints 50 to 65 and
                    // gain 20 to 15 give 15 / (15 − 5) = 1.5. Ranges at or below 1e-8 give 0
                    // instead of dividing by zero.
                    var cr = Math.Round(Math.Abs(kneepointRange) > Math.Pow(10, -8) ? 1 / (1 + gainRange / kneepointRange) : 0, 1, MidpointRounding.AwayFromZero);

                    result.Value[j][i] = cr;

                    // One composite record per cell, keyed by the row index as an invariant
                    // string, so each row's entries can be told apart.
                    if (this.Log().IsSensorEnabled("CR_matrix"))
                    {
                        var compositeData = this.Log().CreateCompositeSensor();
                        var iterator = j.ToString(CultureInfo.InvariantCulture);
                        compositeData.Add(i, "frequencyIdx", iterator);
                        compositeData.Add(lowerGain, "lowerGain", iterator);
                        compositeData.Add(upperGain, "upperGain", iterator);
                        compositeData.Add(previousKneepoint, "lowerKneepoint", iterator);
                        compositeData.Add(lowerKneepoint, "upperKneepoint", iterator);
                        compositeData.Add(cr, "cr", iterator);
                        this.Log().Sensor(compositeData, "CR_matrix");
                    }
                }
            }

            return result;
        }

        private double[][] GetGainWithAppliedVentAndRECDDCompensation(double[][] gain, double[][] linearCompensation,
            double[][] nonLinearCompensation, double[] correctedRecdd, double attenuation)
        {
            if (this.Log().IsSensorEnabled("CR_matrix"))
            {
                this.Log().Sensor(gain, "CR_matrix",
                    FormattableString.Invariant($"CompressionTransformation - {nameof(GetGainWithAppliedVentAndRECDDCompensation)}: Gain (Map) before applying vent- and recdd compensation"));
            }

            // Gain and both compensation matrices are indexed by the same row and column, and
            // RECDD by column only; for example, gain 20, linear 2, nonlinear −1, RECDD 5 and
            // attenuation 3 give 19.
            var result = gain
                .Select((row, i) => row
                    .Select((gainValue, j) => gainValue + linearCompensation[i][j] + nonLinearCompensation[i][j] - correctedRecdd[j] + attenuation)
                    .ToArray())
                .ToArray();

            // Logged before and after under the same sensor, so the effect of the compensation can
            // be compared.
            if (this.Log().IsSensorEnabled("CR_matrix"))
            {
                this.Log().Sensor(result, "CR_matrix",
                    FormattableString.Invariant($"CompressionTransformation - {nameof(GetGainWithAppliedVentAndRECDDCompensation)}: Gain (Map) after applying vent- and recdd compensation"));
            }
            return result;
        }
    }
}
