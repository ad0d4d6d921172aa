/*
 * Exported as a singleton INativeRationaleApi, this class runs DSL and NAL rationale calculations
 * on native wrappers and packs the results into result objects. Every native call runs inside a
 * lock from RationaleLocks: DslLock for DslmioWrapper work, and NalNl1Lock or NalNl2Lock for the
 * static NAL wrappers. DSL methods create a fresh DslmioWrapper per call and dispose it before the
 * lock is released. NAL methods set data on static wrappers and read the results inside the same
 * lock block, so other callers using that lock cannot interleave.
 */
using Galmeria.Phoenix.BusinessLogic.Dsl;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native
{
    [Export(typeof(INativeRationaleApi), IsSingleton = true)]
    public class NativeRationaleApi : INativeRationaleApi
    {
        readonly RationaleLocks rationaleLocks;

        [ImportingConstructor]
        public NativeRationaleApi()
        {
            rationaleLocks = new RationaleLocks();
        }

        public bool ShouldApplyHtlReduction(string couplerConfiguration)
        {
            lock (rationaleLocks.DslLock)
            {
                // The using declaration disposes the wrapper when the method returns, which is
                // still inside the lock.
                using var dslWrapper = new DslmioWrapper();
                dslWrapper.SetRecdTransformProcedure(couplerConfiguration);
                return dslWrapper.ApplyHTLReduction();
            }
        }

        /// <summary>
        /// The steps run in this order: setup, free-field input levels, REAR per level, bcg as REAR
        /// minus input, compression data, in-place range extension and row reduction.
        /// </summary>
        public DslBcRationaleTargetResult CalculateDslBcRationaleTarget(DslBcRationaleTargetParams rationaleParameters)
        {
            lock (rationaleLocks.DslLock)
            {
                using var dslWrapper = new DslmioWrapper();
                dslWrapper.SetupDslBc(rationaleParameters.SkullToHeadRhcd,
                    rationaleParameters.AudiometryMethod,
                    rationaleParameters.AcAudiogram,
                    rationaleParameters.UclAudiogram,
                    rationaleParameters.DslStyle,
                    rationaleParameters.CustomBahsDeviceParameters,
                    rationaleParameters.AgeInMonths,
                    rationaleParameters.IsBinauralFitting,
                    rationaleParameters.DslLevels,
                    rationaleParameters.CrossoverFrequencies,
                    rationaleParameters.Rationale
                );
                var inputLevelsFreeField = dslWrapper.GetInputLevelsFreeField(rationaleParameters.RationaleFrequencies, rationaleParameters.DslLevels, rationaleParameters.Levels);
                // GetRear prescribes once per DSL level. The thresholds, ratios and discomfort
                // levels below are therefore read after those calls, not after SetupDslBc's
                // prescription.
                var rear = dslWrapper.GetRear(rationaleParameters.RationaleFrequencies, rationaleParameters.DslLevels,
                    rationaleParameters.Levels);
                // Rows outside the DSL range are 0 in REAR before the subtraction.
                // ExtendInputRangeBc then rewrites rows 0 to 10 and rows 55 onward.
                var bcg = rear.Subtract(inputLevelsFreeField);
                var compressionThresholds = dslWrapper.GetKneepointLevels(rationaleParameters.RationaleFrequencies);
                var compressionRatios = dslWrapper.GetRawCompressionRatio().From2DimArray()
                    .ToFrequencies(rationaleParameters.RationaleFrequencies).Values;
                // Changes bcg in place. Only threshold row 0 is passed because GetKneepointLevels
                // returns a single row.
                ExtendInputRangeBc(bcg, inputLevelsFreeField, compressionThresholds[0], compressionRatios);
                var bcgReduced = bcg.ReduceRows();
                var inputLevelsFreeFieldReduced = inputLevelsFreeField.ReduceRows();
                var uncomfortableLevels = dslWrapper.GetLoudnessDiscomfortLevel().From2DimArray().ToFrequencies(rationaleParameters.RationaleFrequencies).Values;
                return new DslBcRationaleTargetResult(bcgReduced, rationaleParameters.RationaleFrequencies, inputLevelsFreeFieldReduced, uncomfortableLevels, compressionThresholds);
            }
        }

        /// <summary>
        /// Rewrites both ends of each bcg column in place. Rows from 55 up continue the row below
        /// with the compression slope. Rows 10 down to 0 copy the row above and, while above the
        /// knee row, step back by the slope. Example: ratio 2 gives slope -0.5; with knee index 5,
        /// row 10 is row 11 + 0.5, rows 9 to 6 each add another 0.5, and rows 5 to 0 equal row 6.
        /// bcg needs at least 12 rows.
        /// </summary>
        internal void ExtendInputRangeBc(
            double[][] bcg,
            double[][] inputLevelsFreeField,
            double[] compressionThresholds,
            double[] compressionRatios)
        {
            for (int col = 0; col < bcg[0].Length; col++)
            {
                var slope = -(compressionRatios[col] - 1) / compressionRatios[col];
                var kneePointIndex = GetKneePointIndexForFrequency(inputLevelsFreeField.GetColumn(col), compressionThresholds[col]);

                // The check runs before this column is rewritten, but earlier columns stay
                // modified if it throws.
                if (kneePointIndex >= bcg.Length - 1)
                {
                    throw new ArgumentException("DSL Kneepoint above 85 dB Speech for this combination of inputLevelsFreeField and compressionThresholds");
                }

                for (int row = 55; row < bcg.Length; row++)
                {
                    bcg[row][col] = bcg[row - 1][col] + slope;
                }

                for (int row = 10; row >= 0; row--)
                {
                    bcg[row][col] = bcg[row + 1][col];
                    if (row > kneePointIndex)
                    {
                        bcg[row][col] -= slope;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the index of the input level closest to the threshold. Example: levels [40, 45,
        /// 50] and threshold 47 give distances [7, 2, 3], so index 1.
        /// </summary>
        private int GetKneePointIndexForFrequency(double[] inputLevelsFreefield, double compressionThreshold)
        {
            var differences = inputLevelsFreefield.Select(a => Math.Abs(a - compressionThreshold)).ToArray();
            var minDiff = differences.Min();
            return differences.FindIndex(v => v == minDiff);
        }

        /// <summary>
        /// The RECD transform, RECD and REUG are each sent only when present or flagged, and all of
        /// them precede SetupDslAc's prescription. Gains are then computed per DSL level,
        /// corrected, extended to all levels and reduced.
        /// </summary>
        public DslAcRationaleTargetResult CalculateDslAcRationaleTarget(DslRationaleTargetParams rationaleParameters)
        {
            lock (rationaleLocks.DslLock)
            {
                using var dslWrapper = new DslmioWrapper();
                if (rationaleParameters.RealEarData.recdRationaleTransformProcedure != null)
                {
                    dslWrapper.SetRecdTransformProcedure(rationaleParameters.RealEarData.recdRationaleTransformProcedure);
                }
                if (rationaleParameters.RealEarData.setRecd)
                {
                    dslWrapper.SetRecd(rationaleParameters.RealEarData.recdRationaleDeviceParameters, rationaleParameters.RealEarData.recdRationaleTransformProcedure);
                }
                if (rationaleParameters.RealEarData.setReug)
                {
                    dslWrapper.SetReug(rationaleParameters.RealEarData.v62_630, rationaleParameters.RealEarData.free90);
                }
                dslWrapper.SetupDslAc(rationaleParameters.AcAudiogram,
                    rationaleParameters.BcAudiogram,
                    rationaleParameters.UclAudiogram,
                    rationaleParameters.AgeInMonths,
                    rationaleParameters.Audiometry,
                    rationaleParameters.AbrCorrection,
                    rationaleParameters.IsBinauralFitting,
                    rationaleParameters.DslLevels,
                    rationaleParameters.CrossoverFrequencies,
                    rationaleParameters.ClientType,
                    rationaleParameters.DslStyle);
                // Every AC output uses this frequency set, not a caller-supplied one as in the BC
                // path.
                var dslFrequencies = dslWrapper.OneThirdFrequencies();
                var compressionThresholds = dslWrapper.GetKneepointLevels(dslFrequencies);
                var inputLevelsFreeField =
                    dslWrapper.GetInputLevelsFreeField(dslFrequencies, rationaleParameters.DslLevels, rationaleParameters.Levels).ReduceRows();
                // GetReig prescribes once per DSL level. The thresholds above were read after
                // setup's prescription, while the discomfort levels below are read after this
                // loop.
                var allReigs = dslWrapper.GetReig(dslFrequencies, rationaleParameters.DslLevels, rationaleParameters.Levels);
                var allReigsCorrected = CorrectReugFreeFieldAngle(
                    allReigs,
                    dslFrequencies,
                    rationaleParameters.CorrectionForReig.shouldApplyCorrection,
                    rationaleParameters.CorrectionForReig.iec711CorrectionFor9cm);

                var realGain = dslWrapper.ExtendInputRangeAc(rationaleParameters.Levels, dslFrequencies, allReigsCorrected, rationaleParameters.DslLevels).ReduceRows();
                var uncomfortableLevels = dslWrapper.GetLoudnessDiscomfortLevel().From2DimArray()
                    .ToFrequencies(dslFrequencies).Values;

                return new DslAcRationaleTargetResult(realGain, dslFrequencies, inputLevelsFreeField,
                    uncomfortableLevels, compressionThresholds);

            }
        }

        /// <summary>
        /// Subtracts the correction, mapped onto gainFrequencies, from every REIG row. The passed
        /// array is updated row by row and returned, so the caller's array holds the corrected rows
        /// as well. With the flag off, the array comes back unchanged.
        /// </summary>
        private double[][] CorrectReugFreeFieldAngle(double[][] reig, double[] gainFrequencies, bool shouldApplyCorrection, double[][] realEarEngineCorrection)
        {
            if (reig == null)
            {
                throw new ArgumentNullException(nameof(reig));
            }
            if (gainFrequencies == null)
            {
                throw new ArgumentNullException(nameof(gainFrequencies));
            }
            if (!shouldApplyCorrection)
            {
                return reig;
            }
            var iec711Reug = realEarEngineCorrection.From2DimArray().ToFrequencies(gainFrequencies).Values;
            for (int i = 0; i < reig.Length; i++)
            {
                reig[i] = reig[i].Subtract(iec711Reug);
            }
            return reig;
        }

        /// <summary>
        /// Sets the channel layout first, then gets centre frequencies and requests the compression
        /// ratios. Convert.ToInt32 rounds the centre frequencies to the nearest int, with halves
        /// going to even.
        /// </summary>
        public double[] CalculateNal1CompressionRatios(Nal1Parameters nal1Parameters)
        {
            double[] compressionRatio;

            lock (rationaleLocks.NalNl1Lock)
            {
                NalNl1Wrapper.SetBwc(nal1Parameters.NoChannels, nal1Parameters.NalCrossoverFrequencies);
                NalNl1Wrapper.CompressionThreshold(0, nal1Parameters.MicrophonePosition);
                var centerFrequencies = NalNl1Wrapper.CenterFrequencies(nal1Parameters.NalCrossoverFrequencies,
                    nal1Parameters.NoChannels).ToSelectArray(Convert.ToInt32);

                compressionRatio = NalNl1Wrapper.CompressionRatio(
                    nal1Parameters.NoChannels,
                    nal1Parameters.NalCrossoverFrequencies,
                    centerFrequencies,
                    nal1Parameters.AcNal,
                    nal1Parameters.BcNal,
                    0,
                    nal1Parameters.MicrophonePosition,
                    nal1Parameters.Limiting,
                    nal1Parameters.AcNalOpposite,
                    nal1Parameters.NrOfAids);
            }

            // Skips element 0 of the 19-band buffer and takes the next NoChannels values; for
            // example, 4 channels yield elements 1 to 4.
            return compressionRatio.Skip(1).Take(nal1Parameters.NoChannels).ToArray();
        }

        /// <summary>
        /// Client and instrument data are set before REIG and MPO are computed, all under the
        /// NalNl2 lock. The result is built from locals after the lock is released.
        /// </summary>
        public RationaleTargetResult CalculateNalNl2RationaleTarget(NalNl2RationaleTargetParams rationaleParameters)
        {
            (double[][] reig, double[] reugdFrequenciesOfSpectrumValues, double[][] oeg) reigOegSpectrumValues;
            double[] mpo;
            

            lock (rationaleLocks.NalNl2Lock)
            {
                NalNl2Wrapper.SetClientData(
                    rationaleParameters.AgeInMonths,
                    rationaleParameters.LanguageType,
                    rationaleParameters.Gender);

                NalNl2Wrapper.SetInstrumentData(
                    rationaleParameters.HasChannelFreeCompressionConcept,
                    rationaleParameters.FastFc,
                    rationaleParameters.BandWidth,
                    rationaleParameters.AcAudiogram,
                    rationaleParameters.BcAudiogram,
                    rationaleParameters.RationaleConstantsSelection);

                reigOegSpectrumValues = NalNl2Wrapper.CalculateREIG(
                    rationaleParameters.AgeInMonths,
                    rationaleParameters.NoOfAids,
                    rationaleParameters.FastFc,
                    rationaleParameters.RationaleConstantsSelection,
                    rationaleParameters.AcAudiogram,
                    rationaleParameters.AcOtherSideAudiogram,
                    rationaleParameters.BcAudiogram,
                    rationaleParameters.ReugdFrequenciesOfSpectrumValues
                );

                // The channel count passed for MPO is the length of FastFc.
                mpo = NalNl2Wrapper.GetMPO(
                    rationaleParameters.RationaleConstantsSelection.MpoType,
                    rationaleParameters.AcAudiogram,
                    rationaleParameters.BcAudiogram,
                    rationaleParameters.FastFc.Length,
                    rationaleParameters.RationaleConstantsSelection.Limiting
                );
            }

            return new RationaleTargetResult(reigOegSpectrumValues.reig, reigOegSpectrumValues.reugdFrequenciesOfSpectrumValues, reigOegSpectrumValues.oeg, mpo);
        }

        /// <summary>
        /// Sets gender, then fetches the predicted RECD for age and earpiece. When the flag is set,
        /// the GetHa2ToHa1 values are subtracted element by element.
        /// </summary>
        public SpectrumResult RecdPredictedNALNL2(RecdPredictedNalnl2Params rationaleParameters)
        {
            lock (rationaleLocks.NalNl2Lock)
            {
                NalNl2Wrapper.SetGender(rationaleParameters.Gender);

                var recd = NalNl2Wrapper.GetRecdPredicted(rationaleParameters.AgeInMonths,
                    rationaleParameters.Earpiece);

                if (rationaleParameters.ApplyCouplerConversionIteToBte)
                {
                    var ha2ToHa1 = NalNl2Wrapper.GetHa2ToHa1(rationaleParameters.AgeInMonths);

                    // Zip stops at the shorter sequence, so the result is as long as the shorter
                    // array.
                    recd = recd.Zip(ha2ToHa1, (a, b) => a - b)
                        .ToArray();
                }

                // ToArray gives each caller its own copy of the frequency list.
                return new SpectrumResult(recd, NalNl2Wrapper.Nalnl2Frequencies.ToArray());
            }
        }

        public SpectrumResult GetOeg(int ageInMonths, int freeFieldAngle)
        {
            lock (rationaleLocks.NalNl2Lock)
            {
                return new SpectrumResult(
                    NalNl2Wrapper.GetOeg(ageInMonths, freeFieldAngle), NalNl2Wrapper.Nalnl2Frequencies.ToArray());
            }
        }

        /// <summary>
        /// Ages below 1 become 1 and ages above 150 become 150. Client type is set before age.
        /// </summary>
        public SpectrumResult RecdPredictedDsl(int ageInMonths, string measurementSetup, string clientType)
        {
            lock (rationaleLocks.DslLock)
            {
                using var dslWrapper = new DslmioWrapper();
                switch (ageInMonths)
                {
                    case < 1:
                        ageInMonths = 1;
                        break;
                    case > 150:
                        ageInMonths = 150;
                        break;
                }

                dslWrapper.SetClientType(clientType);
                dslWrapper.SetAge(ageInMonths);


                var recd = dslWrapper.GetPredictedRecd(measurementSetup);

                // Row 1 is passed first and row 0 second, matching the argument order used with
                // the NAL spectra above.
                return new SpectrumResult(recd[1], recd[0]);
            }
        }

        public SpectrumResult PredictedReugDsl(int ageInMonths, int freeFieldAngle)
        {
            lock (rationaleLocks.DslLock)
            {
                using var dslWrapper = new DslmioWrapper();
                switch (ageInMonths)
                {
                    case < 1:
                        ageInMonths = 1;
                        break;
                    case > 150:
                        ageInMonths = 150;
                        break;
                }

                dslWrapper.SetAge(ageInMonths);
                double[][] reug;

                // Angle code 0, 1 or 2 selects the 0, 45 or 90 predicted REUG; any other code
                // throws ArgumentException.
                switch (freeFieldAngle)
                {
                    case 0:
                        reug = dslWrapper.GetPredictedReug0();
                        break;
                    case 1:
                        reug = dslWrapper.GetPredictedReug45();
                        break;
                    case 2:
                        reug = dslWrapper.GetPredictedReug90();
                        break;
                    default:
                        throw new
                            ArgumentException(
                                $"Unknown value of free field angle : {freeFieldAngle} for rationale: FVM.FittingRationale.DSL50a*",
                                nameof(freeFieldAngle));
                }

                return new SpectrumResult(reug[1], reug[0]);
            }
        }
    }
}
