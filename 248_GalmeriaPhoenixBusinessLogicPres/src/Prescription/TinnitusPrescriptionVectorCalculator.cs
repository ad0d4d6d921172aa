/*
 * Computes the per-band output level vector for a tinnitus sound generator on one side, from the
 * patient's air-conduction thresholds and UCL values. With no noise type the thresholds are shaped
 * to follow the hearing loss; otherwise a white, pink or red noise level is set whose loudness
 * estimate matches that of the loss. Both branches convert dB HL to in-situ output through
 * IAcousticalTransformation and sum a 1 Hz grid into bands between the crossover frequencies. The
 * result is then raised to minimum levels, capped by a free-field A-weighted limit, held between
 * coupler-based floor and ceiling, and rounded. Most helpers edit arrays in place, so the order of
 * the steps matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.AudiologyService;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription
{   
    /// <summary>
    ///     Calculates the prescription vector of the tinnitus sound generator.
    /// </summary>
    [Export(typeof(ITinnitusPrescriber), IsSingleton = true)]
    internal class TinnitusPrescriptionVectorCalculator : ITinnitusPrescriber
    {
        /// <summary>
        /// These services are injected once through the importing constructor. Because the class is
        /// exported as a singleton, these read-only fields are its only state and nothing is kept
        /// between calls.
        /// </summary>
        private readonly IAudiogramProcessingEngineService audiogramService;
        private readonly IRealEarEngine realEarEngine;
        private readonly IQueryConstantsModel constantsModel;
        private readonly IAcousticalTransformation acousticalTransformation;

        [ImportingConstructor]
        public TinnitusPrescriptionVectorCalculator(
            IAudiogramProcessingEngineService audiogramService,
            IRealEarEngine realEarEngine,
            IQueryConstantsModel constantsModel,
            IAcousticalTransformation acousticalTransformation)
        {
            this.audiogramService = audiogramService;
            this.realEarEngine = realEarEngine;
            this.constantsModel = constantsModel;
            this.acousticalTransformation = acousticalTransformation;
        }

        public double[] GetTinnitusPrescriptionVector(IPrescribeContext prescribeContext, InstrumentSelectionData instrument, TinnitusNoiseType noiseType)
        {
            // A null ClinicalPatient is reported against prescribeContext, since it is a property
            // of that argument.
            ClinicalPatientData clinicalPatient = prescribeContext.ClinicalPatient ?? throw new ArgumentNullException(nameof(prescribeContext), "prescribeContext.ClinicalPatient is null");
            if (instrument == null)
            {
                throw new ArgumentNullException(nameof(instrument));
            }

            StrictSide side = prescribeContext.Side;
            TinnitusInstrumentConstants hiConstants = new(prescribeContext, instrument, constantsModel);
            RealEarData realEarData = clinicalPatient.RealEarData?.Value(side);
            double[] rePrescriptionFrequencies = hiConstants.GetFitFrequencies();
            string rationaleId = prescribeContext.ProgramSetup.RationaleName;
            // When the stored REUG came from the provider, the REUG is fetched under a fixed
            // rationale name instead of the program's. If this side has no RealEarData, the null
            // comparison falls through to rationaleId.
            string rePrescriptionRationale = realEarData?.DataOriginREUG == RealEarDataOrigin.Provider ? "FVM.FittingRationale.VACPlus" : rationaleId;
            // The REUG is interpolated onto the fit frequencies, and ApplyFFLimit later subtracts
            // it from the weighted vector.
            double[] reValues = prescribeContext.Reug(realEarEngine, rePrescriptionRationale).Interpolate(rePrescriptionFrequencies);
            double[] fitCrossoverFrequencies = hiConstants.GetFitCrossoverFrequencies();
            double[] standardFrequencies = hiConstants.GetStandardFrequencies();
            double[] minimumLevelValues = TinnitusCommonAlgorithms.CalculateMinimumLevelValues(standardFrequencies, fitCrossoverFrequencies, hiConstants.GetStandardBandwidthCorrection());

            // The same configuration goes to the AC and UCL queries, and ApplyMaxLevel pairs their
            // values by index, so both arrays must cover the same frequencies.
            AudiogramProcessingConfiguration audiogramProcessingConfiguration = new()
            {
                ProcessingFlags = ProcessingFlags.IncludeSwitches
            };
            Audiogram acAudiogram = audiogramService.GetAC(instrument.InstrumentKey, clinicalPatient, rationaleId, side, audiogramProcessingConfiguration);
            double[] acFrequencies = acAudiogram.Frequencies;
            // Both prescribe methods overwrite entries of acValues in place with limits, offsets
            // and rounding.
            double[] acValues = acAudiogram.Values.Copy();
            double[] uclValues = audiogramService.GetUCL(instrument.InstrumentKey, clinicalPatient, rationaleId, side, audiogramProcessingConfiguration).Values;

            // TinnitusNoiseType.None selects the hearing-loss-shaped prescription, while White,
            // Pink and Red go to the broadband branch.
            double[] prescriptionVector = noiseType == TinnitusNoiseType.None
                ? PrescribeToHearingLoss(acFrequencies, acValues, uclValues, hiConstants, clinicalPatient, instrument, rationaleId, side)
                : PrescribeBroadbandNoise(acFrequencies, acValues, uclValues, hiConstants, noiseType, clinicalPatient, instrument, rationaleId, side);

            prescriptionVector.LimitFromBottom(minimumLevelValues);

            double[] deltaGTInnitus = hiConstants.GetDeltaGTinnitus();
            // Limits level variation across the fit frequencies using the delta-G table, passing
            // 1000 as in the hearing-loss branch.
            TinnitusCommonAlgorithms.ReduceLevelVariation(rePrescriptionFrequencies, prescriptionVector, deltaGTInnitus, 1000);

            // This step can only lower the whole vector, never raise it.
            ApplyFFLimit(prescriptionVector, rePrescriptionFrequencies, standardFrequencies, reValues, hiConstants.GetAWeighting());

            // The in-situ vector is converted to another acoustic environment and resampled onto
            // the fit frequencies. Apply2ccLimits then shifts prescriptionVector up or down as a
            // whole.
            Apply2ccLimits(
                InSituInternal2Coupler2ccOutput(prescriptionVector, rePrescriptionFrequencies, clinicalPatient, instrument, rationaleId, acousticalTransformation, side)
                .ToFrequencies(rePrescriptionFrequencies).Values, prescriptionVector, rePrescriptionFrequencies, standardFrequencies, hiConstants.GetAWeighting());

            // Repeated because the uniform shifts above can push bands under their minimum.
            // Running it last means the floor wins over the 85 and 95 ceilings.
            prescriptionVector.LimitFromBottom(minimumLevelValues);

            // Round each value to two decimals
            Round(prescriptionVector);

            return prescriptionVector;
        }       

        private double[] PrescribeToHearingLoss(double[] acFrequencies, double[] acValues, double[] ucl, ITinnitusInstrumentsConstantsForPrescription hiConstants, ClinicalPatientData clinicalPatient, InstrumentSelectionData instrumentSelectionData, string rationaleId, StrictSide side)
        {
            // Caps thresholds from 2 kHz upward at 65 before smoothing.
            LimitHighFrequencies(acFrequencies, acValues);

            double[] maxDeviationShaped = TinnitusConstants.MaxDeviationShaped;
            TinnitusCommonAlgorithms.ReduceLevelVariation(acFrequencies, acValues, maxDeviationShaped, 1000);

            // Adds 3 dB to every threshold. The repeated cap catches values this lifts over 65;
            // for example, 64 becomes 67 and then 65 again.
            acValues.AddInPlace(3.0);
            LimitHighFrequencies(acFrequencies, acValues);
            // The clamp to [15, UCL-10] runs after the offset, so the offset cannot break either
            // bound.
            ApplyMinLevel(acValues);
            ApplyMaxLevel(acValues, ucl);

            double[] fitFrequencies = hiConstants.GetFitFrequencies();
            double[] targetInsituInternal = dBHL2InSituOutput(acFrequencies, acValues, fitFrequencies, clinicalPatient, instrumentSelectionData, rationaleId, acousticalTransformation, side);
            double[] fitCrossoverFrequencies = hiConstants.GetFitCrossoverFrequencies();
            double[] targetInsituInternalShaped = CalculatePrescriptionVectorInBands(targetInsituInternal, fitFrequencies, fitCrossoverFrequencies, hiConstants.GetFitBandwidthCorrection());

            // Above 7.5 kHz the bands follow a -14.4 dB per octave slope starting from the last
            // band at or below that frequency.
            AdjustHighFrequencyResponse(fitFrequencies, targetInsituInternalShaped, -14.4);
            // Bands at or below 500 Hz take the value of the first band above 500 Hz.
            AdjustLowFrequencyResponse(fitFrequencies, targetInsituInternalShaped);

            return targetInsituInternalShaped;
        }

        /// <summary>
        /// Subtracts the bandwidth correction from targetLevel in place, so the caller's array
        /// changes too. It then interpolates linearly onto a 1 Hz grid from 1 to 10000 Hz, with
        /// LinearToZero beyond the fit range, and sums that grid into bands bounded by the
        /// crossover frequencies with discrete scale.
        /// </summary>
        private static double[] CalculatePrescriptionVectorInBands(double[] targetLevel, double[] fitFrequencies, double[] fitCrosFrequencies, double[] fitBandwidthCorrection)
        {
            targetLevel.SubtractInPlace(fitBandwidthCorrection);
            Spectrum rePrescription = new()
            {
                Frequencies = fitFrequencies,
                Values = targetLevel
            };
            double[] targetinSituInternalFrequencies = Enumerable.Range(1, 10000).Select(x => (double)x).ToArray();
            double[] targetInsituInternalInterpolatedValues = rePrescription.Interpolate(targetinSituInternalFrequencies, Phoenix.SpectrumExtensions.InterpolationMethod.Linear, Phoenix.SpectrumExtensions.ExtrapolationMethod.LinearToZero);
            return TinnitusCommonAlgorithms.SumInBands(targetinSituInternalFrequencies, targetInsituInternalInterpolatedValues, fitCrosFrequencies, SpectrumResponseType.Spectrum, SpectrumResponseScale.Discrete);
        }

        private static void LimitHighFrequencies(double[] frequencies, double[] acValues)
        {
            for (int index = 0, count = frequencies.Length; index < count; index++)
            {
                // The 1999.99999 threshold keeps a frequency stored as 2000, or a hair below it,
                // inside the cap.
                if (frequencies[index] > 1999.99999 && acValues[index] > 65)
                {
                    acValues[index] = 65;
                }
            }
        }

        /// <summary>
        /// Interpolates the thresholds onto the fit frequencies (linear, first-order extrapolation)
        /// and labels them as dB HL in the audiometric-zero environment. IAcousticalTransformation
        /// then converts them for a SpectacleReal environment built from the instrument, rationale
        /// and side. Only the first returned signal is read, and callers treat its values as lying
        /// on fitFrequencies.
        /// </summary>
        private static double[] dBHL2InSituOutput(
            double[] acFrequencies,
            double[] acValues,
            double[] fitFrequencies,
            ClinicalPatientData clinicalPatient,
            InstrumentSelectionData instrumentSelectionData,
            string rationaleId,
            IAcousticalTransformation acousticalTransformation,
            StrictSide side)
        {
            PhaseSpectrum acPhaseSpectrumValues = new PhaseSpectrum
            {
                Frequencies = fitFrequencies,
                Values = new Spectrum
                {
                    Frequencies = acFrequencies,
                    Values = acValues
                 }.Interpolate(fitFrequencies, Phoenix.SpectrumExtensions.InterpolationMethod.Linear, Phoenix.SpectrumExtensions.ExtrapolationMethod.FirstOrder)
            };
            AcousticalSignal acousticalSignalIn = new AcousticalSignal
            {
                EnvironmentType = SimulationEnvironmentType.AudiometricZero,
                Name = AcousticalSignalName.HearingThreshold,
                Unit = AcousticalUnit.DbHL,
                Values = acPhaseSpectrumValues
            };

            SimulationEnvironment simulationEnvironment = new()
            {
                AcousticsVerified = instrumentSelectionData.AcousticsVerified,
                EnvironmentType = SimulationEnvironmentType.SpectacleReal,
                FittingRationaleName = rationaleId,
                InstrumentKey = instrumentSelectionData.InstrumentKey,
                Side = side
            };

            IEnumerable<AcousticalSignal> acousticalSignalOut = acousticalTransformation.ConvertHearingLoss(simulationEnvironment, clinicalPatient, new[] { acousticalSignalIn });

            return acousticalSignalOut.First().Values.Values;
        }

        private static void AdjustLowFrequencyResponse(double[] inputFrequencies, double[] inputResponse)
        {
            // Expects ascending frequencies with at least one below 500.00001 and one after it.
            // Last() throws on an empty match, and Last()+1 must be a valid index. For example,
            // [250, 500, 750] gives indices 0 and 1 the value at index 2.
            int[] highFrequencyIndexes = Enumerable.Range(0, inputFrequencies.Length).Where(i => inputFrequencies[i] < 500.00001).ToArray();
            foreach (int index in highFrequencyIndexes)
            {
                inputResponse[index] = inputResponse[highFrequencyIndexes.Last() + 1];
            }
        }

        private static void AdjustHighFrequencyResponse(double[] inputFrequencies, double[] inputResponse, double highFrequencyRollOff)
        {
            // Expects ascending frequencies whose first entry above 7499.99999 is not at index 0,
            // since index First()-1 is the anchor.
            int[] highFrequencyIndexes = Enumerable.Range(0, inputFrequencies.Length).Where(i => inputFrequencies[i] > 7499.99999).ToArray();
            double anchorResponse = inputResponse[highFrequencyIndexes.First() - 1];
            double anchorFreqValue = inputFrequencies[highFrequencyIndexes.First() - 1];
            foreach (int index in highFrequencyIndexes)
            {
                // For example, an anchor of 50 dB at 6000 Hz gives a band at 8000 Hz 50 +
                // log2(8000/6000)·(-14.4) ≈ 50 - 5.98 = 44.02.
                inputResponse[index] = anchorResponse + (Math.Log(inputFrequencies[index] / anchorFreqValue, 2) * highFrequencyRollOff);
            }
        }

        /// <summary>
        /// Clamps thresholds to [15, UCL-10] without the 65 cap or smoothing, converts them to
        /// in-situ and removes the bandwidth correction. It then swaps the shape for a colored
        /// noise of matching loudness and band-sums it with Octave24 scale instead of Discrete.
        /// </summary>
        private double[] PrescribeBroadbandNoise(double[] acFrequencies, double[] acValues, double[] ucl, ITinnitusInstrumentsConstantsForPrescription hiConstants, TinnitusNoiseType noiseType, ClinicalPatientData clinicalPatient, InstrumentSelectionData instrumentSelectionData, string rationaleId, StrictSide side)
        {
            ApplyMinLevel(acValues);
            ApplyMaxLevel(acValues, ucl);

            double[] fitFrequencies = hiConstants.GetFitFrequencies();
            double[] targetInsituInternal = dBHL2InSituOutput(acFrequencies, acValues, fitFrequencies, clinicalPatient, instrumentSelectionData, rationaleId, acousticalTransformation, side);
            targetInsituInternal.SubtractInPlace(hiConstants.GetFitBandwidthCorrection());

            double[] targetInsituInternalShaped = SetUpColorNoise(targetInsituInternal, noiseType, fitFrequencies, hiConstants.GetStandardFrequencies());

            Spectrum rePrescription = new()
            {
                Frequencies = fitFrequencies,
                Values = targetInsituInternalShaped
            };
            double[] targetinSituInternalFrequencies = Enumerable.Range(1, 10000).Select(x => (double)x).ToArray();
            double[] targetInsituInternalInterpolatedValues = rePrescription.Interpolate(targetinSituInternalFrequencies, Phoenix.SpectrumExtensions.InterpolationMethod.Linear, Phoenix.SpectrumExtensions.ExtrapolationMethod.LinearToZero);
            double[] fitCrossoverFrequencies = hiConstants.GetFitCrossoverFrequencies();
            return TinnitusCommonAlgorithms.SumInBands(targetinSituInternalFrequencies, targetInsituInternalInterpolatedValues, fitCrossoverFrequencies, SpectrumResponseType.Spectrum, SpectrumResponseScale.Octave24);
        }

        private static double[] SetUpColorNoise(double[] targetInsituInternalShaped, TinnitusNoiseType noiseType, double[] fitFrequencies, double[] stdFrequencies)
        {
            // The PCHIP interpolant over the in-situ target is evaluated at the standard
            // frequencies only to find the mean level.
            var piecewiseCubicHermiteInterpolatingPolynomial = MathLib.CreatePchipInterpolant(fitFrequencies, targetInsituInternalShaped);

            double[] targetInsituInternalShapedStd = stdFrequencies.Select(x => piecewiseCubicHermiteInterpolatingPolynomial(x)).ToArray();
            double targetInsituInternalLevel = DetermineTargetLevel(targetInsituInternalShapedStd, stdFrequencies);
            int toneLength = targetInsituInternalShaped.Length;
            // The flat array has one entry per fit frequency, so it lines up with the shaped
            // target in GetLoudnessEstimate.
            double[] targetInsituInternalFlat = TinnitusSoundDoubleArrayExtensions.Create(targetInsituInternalLevel, toneLength);

            // The reference estimate is the mean excess of the flat level over the shaped target.
            double explicitLoudnessEstimate = GetLoudnessEstimate(targetInsituInternalFlat, targetInsituInternalShaped);

            switch (noiseType)
            {
                case TinnitusNoiseType.White:
                    // No change.
                    break;
                case TinnitusNoiseType.Pink:
                    AdjustTarget(targetInsituInternalFlat, fitFrequencies, targetInsituInternalLevel, -3, 13);
                    break;
                case TinnitusNoiseType.Red:
                    AdjustTarget(targetInsituInternalFlat, fitFrequencies, targetInsituInternalLevel, -6, 20);
                    break;
                case TinnitusNoiseType.None:
                default:
                    break;
            }

            // Use loudness-equal level...
            double implicitLoudnessEstimate = GetLoudnessEstimate(targetInsituInternalFlat, targetInsituInternalShaped);
            // The sloped target is shifted so that its estimate equals the flat one. For White
            // both estimates are equal, so the correction is 0.
            double loudnessCorrectionTerm = explicitLoudnessEstimate - implicitLoudnessEstimate;
            targetInsituInternalFlat.AddInPlace(loudnessCorrectionTerm);

            return targetInsituInternalFlat;
        }

        /// <summary>
        /// Skips standard frequencies up to 99.99999 Hz from the start and from 10000.00001 Hz at
        /// the end, then passes the two indices to Average. The loops have no bounds checks, so
        /// stdFrequencies needs an entry inside that range.
        /// </summary>
        private static double DetermineTargetLevel(double[] targetInsituInternalShaped, double[] stdFrequencies)
        {
            double freq = 99.99999;
            int minIndex = 0;
            while (stdFrequencies[minIndex] <= freq)
            {
                minIndex++;
            }

            freq = 10000.00001;
            int maxIndex = stdFrequencies.Length - 1;
            while (stdFrequencies[maxIndex] >= freq)
            {
                maxIndex--;
            }

            return targetInsituInternalShaped.Average(minIndex, maxIndex) + 0;
        }

        /// <summary>
        /// Averages the dB excess of the first array over the second, skipping bands where it is
        /// negative and returning 0 when none remain. When both arrays have 24 entries, only the
        /// indices flagged in Mask24To16 count. For example, flat 50 against shaped [40, 55, 45]
        /// gives (10 + 5) / 2 = 7.5.
        /// </summary>
        private static double GetLoudnessEstimate(double[] targetInsituInternal, double[] targetInsituInternalShaped)
        {
            double sum = 0;
            int numberOfAddends = 0;
            for (int index = 0, length = targetInsituInternal.Length; index < length; index++)
            {
                if (targetInsituInternal.Length == 24 && targetInsituInternalShaped.Length == 24 && !TinnitusConstants.Mask24To16[index])
                {
                    continue;
                }

                double explicitLoudnessLevel = targetInsituInternal[index] - targetInsituInternalShaped[index];
                if (explicitLoudnessLevel < 0)
                {
                    continue;
                }

                numberOfAddends++;
                sum += explicitLoudnessLevel;
            }

            return numberOfAddends == 0 ? 0 : sum / numberOfAddends;
        }

        private static void AdjustTarget(double[] target, double[] fitFrequencies, double targetMean, double rollOff, double offset)
        {
            for (int i = 0; i < target.Length; i++)
            {
                // Builds a straight line in log frequency. Pink (-3, 13) gives -10·log10(f) + 20 +
                // mean + 13, which is mean + 3 at 1000 Hz and falls about 3 dB per octave. Red
                // (-6, 20) gives exactly the mean at 1000 Hz and falls about 6 dB per octave.
                target[i] = rollOff / 3 * 10 * Math.Log10(fitFrequencies[i]) - rollOff / 3 * 20 + targetMean + offset;
            }
        }

        /// <summary>
        /// Labels the in-situ vector as dB SPL in _0sizeCylinderOpenNotch with the vent not
        /// temporarily closed, then converts it to WorldHeadAnechoicSimple. It returns the first
        /// result as a Spectrum whose frequencies come from the transformation, which is why the
        /// caller resamples it with ToFrequencies.
        /// </summary>
        private static Spectrum InSituInternal2Coupler2ccOutput(
            double[] inSituInternalOutput, 
            double[] fitFrequencies,
            ClinicalPatientData clinicalPatient,
            InstrumentSelectionData instrumentSelectionData,
            string rationaleId,
            IAcousticalTransformation acousticalTransformation,
            StrictSide side)
        {
            var simulationEnvironment = new SimulationEnvironment
            {
                AcousticsVerified = instrumentSelectionData.AcousticsVerified,
                EnvironmentType = SimulationEnvironmentType._0sizeCylinderOpenNotch,
                TemporaryClosedVent = false,
                FittingRationaleName = rationaleId,
                InstrumentKey = instrumentSelectionData.InstrumentKey,
                Side = side
            };

            AcousticalSignal inputInsituInternal = new()
            {
                EnvironmentType = SimulationEnvironmentType._0sizeCylinderOpenNotch,
                Name = AcousticalSignalName.HearingThreshold,
                Unit = AcousticalUnit.DbSpl,
                Values = new PhaseSpectrum()
                {
                    Frequencies = fitFrequencies,
                    Values = inSituInternalOutput
                }
            };

            var result = acousticalTransformation.ConvertOutputBetweenEnvironments(simulationEnvironment, clinicalPatient, null, new[] { inputInsituInternal }, AcousticalSignalName.HearingThreshold, SimulationEnvironmentType.WorldHeadAnechoicSimple).First();

            return new Spectrum { Frequencies = result.Values.Frequencies, Values = result.Values.Values };
        }

        private static void ApplyFFLimit(double[] input, double[] fitFrequencies, double[] stdFrequencies, double[] oeg, double[] aWeighting)
        {
            // The A-weighting comes on the standard frequencies and is interpolated onto the fit
            // frequencies so it can be added element by element.
            aWeighting = new Spectrum { Frequencies = stdFrequencies, Values = aWeighting }.Interpolate(fitFrequencies);
            double[] reHeadHouse = input.AddArray(aWeighting);
            reHeadHouse.SubtractInPlace(oeg);
            // Sums the weighted, REUG-subtracted vector over one band spanning the whole fit
            // range. A sum of 88 lowers every value of input by 3, while sums of 85 or less leave
            // input unchanged.
            double levelSum = TinnitusCommonAlgorithms.SumInBands(fitFrequencies, reHeadHouse, new[] { fitFrequencies.First(), fitFrequencies.Last() }, SpectrumResponseType.Spectrum, SpectrumResponseScale.Discrete)[0];
            double x = levelSum - 85;
            if (x > 0)
            {
                input.AddInPlace(-x);
            }
        }

        /// <summary>
        /// Reads input2cc only and shifts inputLevel as a whole. The floor is checked first: an
        /// A-weighted sum of 26 raises the vector by 4 and skips the ceiling. Otherwise an
        /// unweighted sum of 97 lowers it by 2.
        /// </summary>
        private static void Apply2ccLimits(double[] input2cc, double[] inputLevel, double[] fitFrequencies, double[] stdFrequencies, double[] aWeighting)
        {
            var limits = new double[] { fitFrequencies.First(), fitFrequencies.Last() };
            double levelInROGA = TinnitusCommonAlgorithms.SumInBands(fitFrequencies, input2cc, limits, SpectrumResponseType.Spectrum, SpectrumResponseScale.Discrete)[0];
            double[] coupler2cc = new Spectrum { Frequencies = stdFrequencies, Values = aWeighting }.Interpolate(fitFrequencies);
            double[] result = input2cc.AddArray(coupler2cc);
            double correctedValue = TinnitusCommonAlgorithms.SumInBands(fitFrequencies, result, limits, SpectrumResponseType.Spectrum, SpectrumResponseScale.Discrete)[0];

            if (correctedValue < 30)
            {
                inputLevel.AddInPlace(30 - correctedValue);
            }
            else if (levelInROGA > 95)
            {
                inputLevel.AddInPlace(95 - levelInROGA);
            }
        }

        private static void ApplyMinLevel(double[] acValues)
        {
            for (int i = 0; i < acValues.Length; i++)
            {
                // Raises any threshold below 15 up to 15.
                if (acValues[i] < 15)
                {
                    acValues[i] = 15;
                }
            }
        }

        private static void ApplyMaxLevel(double[] acValues, double[] ucl)
        {
            for (int index = 0, count = acValues.Length; index < count; index++)
            {
                // Caps each value at UCL minus 10 and rounds it to a whole number, with halves
                // away from zero. For example, AC 80 with UCL 85 gives 75, and 72.5 gives 73. ucl
                // must be at least as long as acValues.
                acValues[index] = Math.Round(Math.Min(acValues[index], ucl[index] - 10), MidpointRounding.AwayFromZero);
            }
        }

        private static void Round(double[] prescriptionVector)
        {
            for (int i = 0; i < prescriptionVector.Length; i++)
            {
                // Rounds to two decimals with halves away from zero, so 3.14159 becomes 3.14.
                prescriptionVector[i] = Math.Round(prescriptionVector[i], 2, MidpointRounding.AwayFromZero);
            }
        }
    }
}
