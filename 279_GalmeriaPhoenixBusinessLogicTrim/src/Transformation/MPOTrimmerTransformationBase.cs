/*
 * Reads and edits the MPO trimmer. GetTrimmer converts the Mpo prod reg into in-situ internal
 * values, reduces them to display bands, and adds min and max rows derived the same way from the
 * legalizer's MPO limits. Execute applies display-band deltas to the model-band Mpo values,
 * clipped to the matrix config limits, marks each changed band with priority 1 and then legalizes.
 * With LegalizeOnly set, it skips the deltas and takes the priorities from the first delta row.
 * Execute reports whether the Mpo values differ from a copy taken before any edits.
 */
using System;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Syrora.MpConfig;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    internal abstract class MPOTrimmerTransformationBase : MatrixTrimmerTransformationBase, ITrimmerTransformation, ILoggable
    {
        private readonly ILegalizerLimitsFactory limitsFactory;
        private readonly IQueryConstantsModel constantsModel;
        private readonly Lazy<IAcousticalTransformation> transformationEngine;

        /// <summary>
        /// Set once from the optional constructor parameter, so it may be null.
        /// </summary>
        public ILogging Logging { get; private set; }

        public MPOTrimmerTransformationBase(
            IQueryVariabilityModel fvmModel,
            ILegalizerLimitsFactory limitsFactory,
            IQueryConstantsModel constantsModel,
            Lazy<IAcousticalTransformation> transformationEngine,
            [Instance(IsOptional = true)] Lazy<ILegalizerEngine> legalizer = null,
            [Instance(IsOptional = true)] ILogging logging = null)
            : base(fvmModel, legalizer)
        {
            this.limitsFactory = limitsFactory;
            this.constantsModel = constantsModel;
            this.transformationEngine = transformationEngine;
            this.Logging = logging;
        }

        /// <summary>
        /// Derived classes override this to report their own name.
        /// </summary>
        public virtual string Name => nameof(MPOTrimmerTransformationBase);

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        /// <summary>
        /// When true, Execute applies no deltas and passes the first delta row to the legalizer as
        /// the priority vector.
        /// </summary>
        protected virtual bool LegalizeOnly => false;

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            return new TrimmerState() { MatrixTrimmerValue = ToMatrixTrimmer(arguments) };
        }

        /// <summary>
        /// The Mpo prod reg is edited in place, first by the delta step and then by legalization.
        /// The Verifit temporary data is updated only in the delta path, and only when a delta
        /// changed a value.
        /// </summary>
        public bool Execute(TrimmerChangeArguments arguments)
        {
            VectorDoubleProdRegs mpoProdReg = arguments.GetProdReg<VectorDoubleProdRegs>("Mpo");
            // The copy must be taken before any edits, or the final comparison could never detect
            // a change.
            VectorDoubleProdRegs originalMpoProdReg = mpoProdReg.Copy();
            MatrixDoubleProdRegs fullVentCompensation = arguments.GetProdReg<MatrixDoubleProdRegs>("Full");
            VectorDoubleProdRegs recdd = arguments.GetProdReg<VectorDoubleProdRegs>("RECDD");
            double[] priority;
            if (LegalizeOnly)
            {
                priority = arguments.MatrixTrimmerChangeAction.Delta.First();
                LegalizeMPO(arguments.TrimmerDefinition, mpoProdReg, priority, fullVentCompensation, recdd);
            }
            else if (Execute(arguments.TrimmerDefinition, arguments.MatrixTrimmerChangeAction, mpoProdReg, out priority))
            {
                LegalizeMPO(arguments.TrimmerDefinition, mpoProdReg, priority, fullVentCompensation, recdd);
                VerifitHelper.UpdateVerifitTemporaryData(arguments.MatrixTrimmerChangeAction.Locator, arguments.TrimmerDefinition.TemporaryData);
            }
            // Returns true when either the deltas or the legalizer changed any Mpo value.
            return !AreEqual(originalMpoProdReg.Value, mpoProdReg.Value);
        }

        private MatrixTrimmer ToMatrixTrimmer(TrimmerTransformationArguments arguments)
        {
            VectorDoubleProdRegs mpoProdReg = arguments.GetProdReg<VectorDoubleProdRegs>("Mpo");
            MatrixDoubleProdRegs fullVentCompensation = arguments.GetProdReg<MatrixDoubleProdRegs>("Full");
            VectorDoubleProdRegs recdd = arguments.GetProdReg<VectorDoubleProdRegs>("RECDD");

            return Transform(arguments.TrimmerDefinition, mpoProdReg, fullVentCompensation, recdd);
        }

        /// <summary>
        /// The priority array starts at all zeros, one entry per Mpo model band; a null action
        /// returns false and leaves it that way. Each display delta is the action's step count
        /// times MinDelta, so 3 steps with a MinDelta of 0.5 add 1.5 dB to every model band mapped
        /// from that display band.
        /// </summary>
        private static bool Execute(TrimmerDefinition trimmerDefinition, MatrixTrimmerAction action, VectorDoubleProdRegs mpoProdReg, out double[] priority)
        {
            priority = new double[mpoProdReg.Value.Length];
            if (action == null)
            {
                return false;
            }

            bool result = false;

            var matrixConfig = trimmerDefinition.MatrixConfig;
            var frequencies = matrixConfig.Frequencies;
            var precision = matrixConfig.MinDelta;
            var displayToModelBandIndexMapping = GetDisplayToModelBandIndexMapping(trimmerDefinition);

            for (int displayBandIndex = 0; displayBandIndex < frequencies.Length; displayBandIndex++)
            {
                var frequency = frequencies[displayBandIndex];

                var actionDelta = action.GetDelta(frequency) * precision;
                // The test against double.Epsilon passes only for an exact zero, so only bands the
                // action left untouched are skipped.
                if (Math.Abs(actionDelta) < double.Epsilon)
                {
                    continue;
                }

                // Row 0 of the limits is indexed by display band and rounded to the step
                // precision. Every model band mapped from this display band is clipped to the same
                // limits.
                var minLimit = Round(matrixConfig.MinLimit[0][displayBandIndex], precision);
                var maxLimit = Round(matrixConfig.MaxLimit[0][displayBandIndex], precision);

                foreach (var modelBandIndex in GetInfluencedModelBandIndices(displayBandIndex, displayToModelBandIndexMapping))
                {
                    var currentValue = mpoProdReg.Value[modelBandIndex];
                    var newValue = Clip(currentValue + actionDelta, minLimit, maxLimit);

                    // A delta that the clip fully absorbs leaves the band's priority at 0. For
                    // example, with a max of 101 a current value of 100 plus 2 becomes 101 and
                    // counts as a change, but a current value that is already 101 does not.
                    if (!DoubleComparer.Equals(currentValue, newValue))
                    {
                        mpoProdReg.Value[modelBandIndex] = newValue;
                        result = true;
                        priority[modelBandIndex] = 1.0;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Does nothing when no legalizer engine was injected. Otherwise it builds MPO limits from
        /// RECDD over the model frequencies and the vent compensation, and replaces the Mpo values
        /// with the legalized result.
        /// </summary>
        private void LegalizeMPO(TrimmerDefinition trimmerDefinition, VectorDoubleProdRegs mpoProdReg, double[] priority, MatrixDoubleProdRegs fullVentCompensation, VectorDoubleProdRegs recdd)
        {
            if (Legalizer?.Value == null)
            {
                return;
            }

            var frequencies = trimmerDefinition.MatrixConfig.ModelFrequencies;
            Spectrum recddSpectrum = new Spectrum { Frequencies = frequencies, Values = recdd.Value };
            var mpoLimits = CreateMpoLimits(recddSpectrum, trimmerDefinition.HiKey, trimmerDefinition, fullVentCompensation);
            mpoProdReg.Value = Legalizer.Value.LegalizeMpo(mpoLimits, mpoProdReg.Value, priority);
        }

        /// <summary>
        /// Only ProgramSetup is taken from trimmerDefinition; the factory receives the raw vent
        /// compensation matrix.
        /// </summary>
        private LegalizerMpoLimits CreateMpoLimits(Spectrum recdd, HipcConfiguration hiKey, TrimmerDefinition trimmerDefinition, MatrixDoubleProdRegs fullVentCompensation)
        {
            return this.limitsFactory.CreateMpoLimits(hiKey, trimmerDefinition.ProgramSetup, recdd, fullVentCompensation.Value);
        }

        /// <summary>
        /// Builds the displayed MPO trimmer: in-situ internal values over the model frequencies,
        /// reduced to display bands and copied into a single value row.
        /// </summary>
        private MatrixTrimmer Transform(
            TrimmerDefinition trimmerDefinition,
            VectorDoubleProdRegs mpoProdReg,
            MatrixDoubleProdRegs fullVentCompensation,
            VectorDoubleProdRegs recdd)
        {
            var frequencies = trimmerDefinition.MatrixConfig.ModelFrequencies;

            Spectrum recddSpectrum = new Spectrum { Frequencies = frequencies, Values = recdd.Value };
            MatrixTrimmer result = CreatePrototype(trimmerDefinition);

            Spectrum transformedGain =
                this.CalculateMpoInsituInternal(trimmerDefinition.HiKey, mpoProdReg, fullVentCompensation, recddSpectrum, trimmerDefinition.AgeInMonths, frequencies);

            transformedGain = TransformGainToReducedNumberOfBands(transformedGain, trimmerDefinition);

            // A band count mismatch is only logged; processing continues with the prototype's band
            // count.
            if (result.Frequencies.Length != transformedGain.Frequencies.Length)
            {
                var errorMessage = string.Format(CultureInfo.InvariantCulture, "Given number of frequencies ({0}) doesn't match number of bands ({1})", result.Frequencies.Length, transformedGain.Frequencies.Length);
                this.Log().Error(errorMessage);
            }

            var bands = result.Frequencies.Length;
            result.Value = new double[1][];
            result.Value[0] = new double[bands];

            for (int i = 0; i < bands; i++)
            {
                result.Value[0][i] = transformedGain.Values[i];
            }

            // When the factory returns null, the min and max limits are left as CreatePrototype
            // set them.
            var mpoLimits = CreateMpoLimits(recddSpectrum, trimmerDefinition.HiKey, trimmerDefinition, fullVentCompensation);
            if (mpoLimits != null)
            {
                // result.Value.Length is 1 here, so each limit gets one row.
                result.MaxLimit = this.CalculateLimits(trimmerDefinition, fullVentCompensation, recddSpectrum, mpoLimits.MaximumMpo, result.Value.Length);
                result.MinLimit = this.CalculateLimits(trimmerDefinition, fullVentCompensation, recddSpectrum, mpoLimits.MinimumMpo, result.Value.Length);
            }

            return result;
        }

        /// <summary>
        /// The limit vector goes through the same in-situ conversion and band reduction as the Mpo
        /// value, so the limits and the value share one scale. The reduced row is copied once per
        /// requested row, and each copy is a separate array.
        /// </summary>
        private double[][] CalculateLimits(TrimmerDefinition trimmerDefinition, MatrixDoubleProdRegs fullVentCompensation, Spectrum recddSpectrum, double[] limits, int bands)
        {
            VectorDoubleProdRegs mpoLimits = new VectorDoubleProdRegs { Value = limits };
            Spectrum transformedGain = this.CalculateMpoInsituInternal(
                trimmerDefinition.HiKey,
                mpoLimits,
                fullVentCompensation,
                recddSpectrum,
                trimmerDefinition.AgeInMonths,
                trimmerDefinition.MatrixConfig.ModelFrequencies);

            transformedGain = TransformGainToReducedNumberOfBands(transformedGain, trimmerDefinition);

            return Enumerable.Range(0, bands).Select(_ => transformedGain.Values.ToArray()).ToArray();
        }

        /// <summary>
        /// The alternative-acoustics response and RECDD are first subtracted inside the output
        /// correction and then added back, so they cancel and each band ends up as Mpo + vent
        /// compensation + internal vent response. For example, Mpo 110, vent compensation 2,
        /// alternative response 1 and RECDD 4 give a correction of -3 and a closed value of 107.
        /// With a vent response of -1, the result is 107 - 1 + 1 + 4 = 111.
        /// </summary>
        private Spectrum CalculateMpoInsituInternal(
            HipcConfiguration hiKey,
            VectorDoubleProdRegs prodRegsMpo,
            MatrixDoubleProdRegs fullVentCompensation,
            Spectrum recdd,
            int ageInMonths,
            double[] centerFrequencies)
        {
            var hearingDeviceConfiguration = hiKey.ToHearingDeviceConfiguration();

            double[] responseForAlternativeAcoustics = hiKey.GetResponseForAlternativeAcoustics(this.constantsModel, centerFrequencies);
            double[] outputCorrection = CalculateOutputCorrection(responseForAlternativeAcoustics, fullVentCompensation, recdd.Values);
            var mpoInsituClosedStandardAdult = prodRegsMpo.Value.Zip(outputCorrection, (mpo, oc) => mpo + oc);

            // The vent length constant is looked up with an age gate, and the vent response is
            // resampled onto the same center frequencies as the other arrays so that they can be
            // indexed together.
            var internalVentSpectrum = this.transformationEngine.Value.GetInternalVentResponse(hiKey, this.constantsModel.GetConstant<double>("ASTHI.VentLength", hearingDeviceConfiguration, new SelectionGate[] { new SelectionGateInt { Name = "ASTHI.AgeInMonths", Value = ageInMonths } }), false);
            var internalVentResponseIntCenterFreq = internalVentSpectrum.ToFrequencies(centerFrequencies).Values;

            double[] mpoInsituInternal = ConvertToInsituInternal(mpoInsituClosedStandardAdult, internalVentResponseIntCenterFreq, responseForAlternativeAcoustics, recdd.Values);
            return new Spectrum { Frequencies = centerFrequencies, Values = mpoInsituInternal };
        }

        /// <summary>
        /// Only the first row of the Full prod reg is used. The alternative-acoustics response and
        /// RECDD are indexed by its positions, so they must be at least as long.
        /// </summary>
        private static double[] CalculateOutputCorrection(double[] responseAlternativeAcoustics, MatrixDoubleProdRegs fullVentCompensation, double[] recdd)
        {
            return fullVentCompensation.Value.First().Select((vc, i) => vc - responseAlternativeAcoustics[i] - recdd[i]).ToArray();
        }

        /// <summary>
        /// The Mpo sequence is lazy, so ToArray is the point where all values are computed.
        /// </summary>
        private static double[] ConvertToInsituInternal(System.Collections.Generic.IEnumerable<double> mpoInsituClosedStandardAdult, double[] internalVentResponse, double[] responseAlternativeAcoustics, double[] recddFittingBands)
        {
            return mpoInsituClosedStandardAdult.Select((mpo, i) => mpo + internalVentResponse[i] + responseAlternativeAcoustics[i] + recddFittingBands[i]).ToArray();
        }
    }
}
