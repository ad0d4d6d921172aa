/*
 * Applies a step trimmer whose positions -2 to 2 are stored as an integer string in the "Rule"
 * prod reg, and changes gain and kneepoints to match. A step shifts the first row of kneepoint
 * levels by 5 per position, clipped per frequency. It changes gain by the slope between kneepoints
 * times that shift. Adaptation-manager gain is taken out before the calculation and added back
 * after it, and the gain offset helper legalizes the result. InternalModifyProdRegs writes the
 * result into "Rule", "Map" and "KP". DisabledValues runs the same computation in validation mode
 * to find which of the two lowest positions would barely change gain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class SoftGainTransformation : GainOffsetStepTransformationBase
    {
        private readonly IQueryHipcModel hipcModel;
        /// <summary>
        /// Used only in the non-validating pass of ComputeGainAndKp, to decide that a frequency's
        /// slope counts as zero so its kneepoint is left where it was.
        /// </summary>
        private readonly DoubleComparer doubleComparer = new DoubleComparer(5);

        /// <summary>
        /// Kneepoint shift for each trimmer position. The step delta is the difference of two
        /// entries, e.g. moving from 0 to -2 gives -10 - 0 = -10. A position outside -2..2 makes
        /// the lookup throw KeyNotFoundException.
        /// </summary>
        private static readonly IReadOnlyDictionary<int, double> KpShift = new Dictionary<int, double>
        {
            {-2, -10},
            {-1, -5},
            {0, 0},
            {1, 5},
            {2, 10},
        };

        [ImportingConstructor]
        public SoftGainTransformation(IGainOffsetTransformationHelper gainOffsetTransformationHelper,
            IQueryConstantsModel constantsModel,
            IQueryHipcModel hipcModel,
            [Instance(IsOptional = true)] ILogging<SoftGainTransformation> logging = null)
            : base(constantsModel, gainOffsetTransformationHelper, logging)
        {
            this.hipcModel = hipcModel;
        }

        public override string Name
        {
            get { return "SoftGainTransformation"; }
        }

        /// <summary>
        /// Returns every mapped value when compression is too low. Otherwise it simulates reaching
        /// each start position from 2 down to -1, then stepping to -1 and to -2. It returns null
        /// when no target fails.
        /// </summary>
        protected override string[] DisabledValues(TrimmerTransformationArguments arguments, int currentPosition, string[] possibleValues,
            Lazy<double[][]> kneePointLevelsConstant)
        {
            double[][] kpLevels = GainOffsetTransformationHelper.ValidateAndGetKPLevels(arguments, kneePointLevelsConstant);
            var gain = arguments.GetProdReg<MatrixDoubleProdRegs>("Map");
            var currentKpLevels = arguments.GetProdReg<VectorDoubleProdRegs>("KP");
            var slopeBetweenKneepointsProdRegs = arguments.GetProdReg<VectorDoubleProdRegs>("SlopeBetweenKneepoints");
            if (!ValidateCompression(slopeBetweenKneepointsProdRegs.Value))
            {
                // Mean compression below 1.2 disables every trimmer value at once.
                return ProdRegsToTrimmerMap.Values.ToArray();
            }
            double[][] gainAdaptation = CalculateGainAdaptationFromProdRegs(arguments);
            var invalidPositions = new List<int>();
            // Only the two lowest positions are ever checked for disabling.
            int[] positionsAvoidingFittingCorridorCheck = { -1, -2 };
            var centerFrequencies = constantsModel.GetConstant<double[]>("ASTHI.GainMPOInterfaceCenterFrequencies",
                arguments.InstrumentSelectionData.AsEnumerable().First().InstrumentKey.ToHearingDeviceConfiguration());
            for (int i = 2; i >= -1; i--)
            {
                foreach (int j in positionsAvoidingFittingCorridorCheck)
                {
                    if (j.Equals(currentPosition) || i.Equals(j))
                    {
                        continue;
                    }

                    double[][] newGain;
                    double[][] gainAndKpLevelsForNewPosition;
                    // When the simulated start is the current position, no first step is needed,
                    // so the present gain and a copy of the constant kneepoint levels are used as
                    // they are.
                    if (currentPosition.Equals(i))
                    {
                        newGain = gain.Value.Copy();
                        gainAndKpLevelsForNewPosition = kpLevels.Copy();
                    }
                    else
                    {
                        this.ComputeGainAndKp(arguments, i, currentPosition, currentKpLevels.Value, gain.Value, slopeBetweenKneepointsProdRegs.Value,
                            kpLevels, gainAdaptation, centerFrequencies, out newGain, out gainAndKpLevelsForNewPosition);
                    }

                    double[][] newGainForNewKp;
                    double[][] newKpLevelsUsed;
                    // Second step, from i to j, in validation mode. A false result means the mean
                    // absolute gain change stayed below 1, so j is of no use from that start.
                    bool kpChangeIsSuccessful = this.ComputeGainAndKp(arguments, j, i, gainAndKpLevelsForNewPosition[0],
                        newGain, slopeBetweenKneepointsProdRegs.Value, gainAndKpLevelsForNewPosition, gainAdaptation, centerFrequencies, out newGainForNewKp, out newKpLevelsUsed, true);
                    if (!kpChangeIsSuccessful && !invalidPositions.Contains(j))
                    {
                        invalidPositions.Add(j);
                    }

                    // Once both -1 and -2 are known to be invalid, no further simulation can
                    // change the result.
                    if (BothPositionsAreInvalid(invalidPositions))
                    {
                        break;
                    }
                }

                if (BothPositionsAreInvalid(invalidPositions))
                {
                    break;
                }
            }

            // -1 failing alone disables nothing. Positions are disabled only when -2 fails, and
            // then -1 is disabled too if it also failed.
            if (invalidPositions.Contains(-1) && !invalidPositions.Contains(-2))
            {
                invalidPositions.Clear();
            }

            if (invalidPositions.Any())
            {
                // Converts the failing positions to trimmer values through the base class map.
                return invalidPositions.Select(x => ProdRegsToTrimmerMap[x]).ToArray();
            }

            return null;
        }

        protected override bool IsEnabled(string rationaleName)
        {
            return rationaleName == "FVM.FittingRationale.VACPlus" || rationaleName == "FVM.FittingRationale.DSESP";
        }

        protected override void InternalModifyProdRegs(TrimmerChangeArguments arguments, int currentIndex, int newIndex)
        {
            var gain = arguments.GetProdReg<MatrixDoubleProdRegs>("Map");
            var currentKpLevels = arguments.GetProdReg<VectorDoubleProdRegs>("KP");
            var slopeBetweenKneepointsProdRegs = arguments.GetProdReg<VectorDoubleProdRegs>("SlopeBetweenKneepoints");
            var hipcConfiguration = arguments.TrimmerDefinition.HiKey;
            // The constant lookup is deferred and runs only if the Lazy's Value is read. The first
            // of the two names that exists for the instrument's key is used.
            var kneePointLevelsConstant = new Lazy<double[][]>(() =>
            {
                var kneePointLevelsConstantNames = new[] { "CCP.PR_KPLevels", "FSPlatform.PR_KPLevels" };
                return constantsModel.GetFirstExistingConstant<double[][]>(hipcConfiguration, kneePointLevelsConstantNames);
            });
            double[][] kpLevels = GainOffsetTransformationHelper.ValidateAndGetKPLevels(arguments, kneePointLevelsConstant);
            double[][] gainAdaptation = CalculateGainAdaptationFromProdRegs(arguments);
            var centerFrequencies = constantsModel.GetConstant<double[]>("ASTHI.GainMPOInterfaceCenterFrequencies", hipcConfiguration.ToHearingDeviceConfiguration());
            double[][] newGain;
            double[][] newKpLevels;
            // Computes the step from currentIndex to newIndex without validation, so gain and
            // kneepoints come back legalized, adaptation-restored and rounded.
            this.ComputeGainAndKp(arguments, newIndex, currentIndex, currentKpLevels.Value, gain.Value, slopeBetweenKneepointsProdRegs.Value, kpLevels,
                gainAdaptation, centerFrequencies, out newGain, out newKpLevels);

            string mode = this.ProdRegsToTrimmerMap[newIndex];
            if (this.Log().IsSensorEnabled("SoftGainTransformation"))
            {
                this.Log().Sensor<string>(mode, "SoftGainTransformation", "new SoftGain");
                this.Log().Sensor<double[][]>(newKpLevels, "SoftGainTransformation", "new KP");
                this.Log().Sensor<double[][]>(newGain, "SoftGainTransformation", "new gain");
            }

            // The new position is stored in "Rule" before gain is written. Only the first
            // kneepoint row is written back to "KP".
            this.SetProdRegOffsetValue(arguments, newIndex);
            gain.Value = newGain;
            currentKpLevels.Value = newKpLevels[0];
        }

        protected override int GetProdRegOffsetValue(TrimmerTransformationArguments arguments)
        {
            var prodRegsSoftGainMap = arguments.GetProdReg<StringProdRegs>("Rule");
            // Parses with the current culture; a value that is not an integer throws
            // FormatException.
            return int.Parse(prodRegsSoftGainMap.Value);
        }

        protected override void SetProdRegOffsetValue(TrimmerChangeArguments arguments, int indexValue)
        {
            var prodRegsSoftGainMap = arguments.GetProdReg<StringProdRegs>("Rule");
            prodRegsSoftGainMap.Value = indexValue.ToString();
        }

        /// <summary>
        /// Shifts kneepoints and gain for one step and legalizes the gain. With validate set, it
        /// only reports whether the step changes gain noticeably. Example: from 0 to -1, kpDelta is
        /// -5, so a kneepoint of 50 with slope 0.5 moves to 45 and its gain drops by 2.5.
        /// </summary>
        private bool ComputeGainAndKp(TrimmerTransformationArguments arguments, int newPosition, int currentPosition, double[] currentKp, double[][] prodregsGain, double[] slopeBetweenKneePoints,
            double[][] kpLevels, double[][] gainAdaptation, double[] centerFrequencies, out double[][] gain, out double[][] kp, bool validate = false)
        {
            double kpDelta = KpShift[newPosition] - KpShift[currentPosition];

            int nFrequencies = kpLevels[0].Length;

            var side = arguments.TrimmerDefinition.Side.Value;
            // Generation 5 and later use the speech-shaped limit table when there are 24
            // frequencies.
            bool useSpeechShapedKps =
                arguments.InstrumentSelectionData.Value(side).GetGeneration().Major >= 5;
            var maxDeltaKp = GetMaxDeltaKp(nFrequencies, useSpeechShapedKps);

            // Removes the adaptation-manager gain so the shift works on the fitted gain alone.
            var currentGain = CorrectAutomaticAdaptation(nFrequencies, prodregsGain, gainAdaptation, (a, b) => a - b);
            gain = Enumerable.Range(0, currentGain.Length).Select(i => ((double[])currentGain[i].Clone())).ToArray();
            // Row 0 starts from the current kneepoints and the other rows from the constant
            // levels; all rows are cloned so the inputs are left unchanged.
            kp = Enumerable.Range(0, kpLevels.Length).Select(i => i == 0 ? ((double[])currentKp.Clone()) : ((double[])kpLevels[i].Clone())).ToArray();
            foreach (int i in Enumerable.Range(0, nFrequencies))
            {
                double deltaKp = this.LimitDeltaKp(kpDelta, kp[0], i, maxDeltaKp[i]);
                kp[0][i] += deltaKp;
                gain[0][i] = currentGain[0][i] + slopeBetweenKneePoints[i] * deltaKp;
            }

            gain = GainOffsetTransformationHelper.LegalizeGain(gain, kp, arguments);

            // Validation compares legalized gain with the starting gain as a mean absolute
            // difference. For open-dome acoustics, frequencies below 1000 are skipped.
            if (validate)
            {
                int firstFrequencyIndexUsed = 0;
                if (arguments.InstrumentSelectionData.Value(side).InstrumentKey.HasOpenDomeAcoustics())
                {
                    firstFrequencyIndexUsed = Array.FindIndex(centerFrequencies, x => x >= 1000);
                }

                double difference = 0;
                for (int freqIdx = firstFrequencyIndexUsed; freqIdx < nFrequencies; freqIdx++)
                {
                    difference += Math.Abs(gain[0][freqIdx] - currentGain[0][freqIdx]);
                }

                return !(difference / (nFrequencies - firstFrequencyIndexUsed) < 1);
            }

            // Kneepoints are rebuilt from the current values using the gain change that survived
            // legalization. Example: a legal change of -2 at slope 0.5 gives -4, which is rounded,
            // capped at |kpDelta| and clipped.
            kp[0] = ((double[])currentKp.Clone());
            for (int idx = 0; idx < nFrequencies; idx++)
            {
                if (!this.doubleComparer.Equals(slopeBetweenKneePoints[idx], 0))
                {
                    double deltaGain = (gain[0][idx] - currentGain[0][idx]) / slopeBetweenKneePoints[idx];
                    deltaGain = Math.Round(deltaGain, MidpointRounding.AwayFromZero);
                    if (Math.Abs(deltaGain) > Math.Abs(kpDelta))
                    {
                        deltaGain = kpDelta;
                    }

                    deltaGain = this.LimitDeltaKp(deltaGain, kp[0], idx, maxDeltaKp[idx]);
                    kp[0][idx] += deltaGain;
                }
            }

            gain = GainOffsetTransformationHelper.LegalizeGain(gain, kp, arguments);
            // Legalizes again, then restores the adaptation gain, legalizes once more and rounds
            // away from zero.
            gain = CorrectAutomaticAdaptation(nFrequencies, gain, gainAdaptation, (a, b) => a + b);

            gain = GainOffsetTransformationHelper.LegalizeGain(gain, kp, arguments);
            gain.Round(MidpointRounding.AwayFromZero);
            return true;
        }

        protected override double[][] ComputeNewGains(double[][] inputGains, TrimmerTransformationArguments arguments, int currentProdRegsIndex, int newProdRegsIndex,
            bool updateGainsBlocked)
        {
            // This class computes gain in ComputeGainAndKp; this override throws
            // InvalidOperationException whenever it is called.
            throw new InvalidOperationException("This should never be called");
        }

        /// <summary>
        /// Clips the shifted kneepoint into the range from 20 to maxValue and returns the shift
        /// actually possible. Example: kneepoint 22 with delta -5 clips 17 up to 20 and returns -2.
        /// </summary>
        private double LimitDeltaKp(double deltaKp, double[] kp, int frequencyIdx, int maxValue)
        {
            double returnValue = Clip(kp[frequencyIdx] + deltaKp, 20, maxValue) - kp[frequencyIdx];
            if (!returnValue.Equals(deltaKp))
            {
                this.Log().Debug("KP shift limited from {0} to {1} at frequency {2}", deltaKp, returnValue, frequencyIdx);
            }

            return returnValue;
        }

        private static bool BothPositionsAreInvalid(List<int> invalid)
        {
            return invalid.Count > 0 && invalid.Contains(-1) && invalid.Contains(-2);
        }

        /// <summary>
        /// Compression per frequency is 1 / (1 + slope); the check passes when the mean is at least
        /// 1.2. For example, slope 0 gives 1 and slope -0.2 gives 1.25.
        /// </summary>
        private static bool ValidateCompression(double[] slopeBetweenKPs)
        {
            double[] compression = new double[slopeBetweenKPs.Length];
            for (int i = 0; i != slopeBetweenKPs.Length; i++)
            {
                compression[i] = 1 / (1 + slopeBetweenKPs[i]);
            }

            return !(compression.Sum() / compression.Length < 1.2);
        }

        /// <summary>
        /// Combines gain and adaptation entry by entry for every row but only the first
        /// nFrequencies columns. It subtracts or adds according to the delegate passed in.
        /// </summary>
        private static double[][] CorrectAutomaticAdaptation(int nFrequencies, double[][] gain, double[][] gainAdaptation, Func<double, double, double> correctAutomaticAdaptationFunction)
        {
            return Enumerable.Range(0, gain.Length).Select(
                i =>
                    Enumerable.Range(0, nFrequencies).Select(frequencyIdx => correctAutomaticAdaptationFunction.Invoke(gain[i][frequencyIdx], gainAdaptation[i][frequencyIdx])).ToArray()).ToArray();
        }

        /// <summary>
        /// In "Auto" or "Pause" mode, each entry is floor(step change × (EndStep − CurrentStep)),
        /// e.g. 0.5 × 3 = 1.5 gives 1. In any other mode the matrix stays zero.
        /// </summary>
        private static double[][] CalculateGainAdaptationFromProdRegs(TrimmerTransformationArguments arguments)
        {
            var changeOfStepProdReg =
               arguments.GetProdReg<MatrixDoubleProdRegs>("CurrentStepChange");
            var gainAdaptation = DoubleMatrixExtensions.Create(changeOfStepProdReg.Value.Length, changeOfStepProdReg.Value[0].Length, 0.0);
            double deltaSteps;
            var mode = arguments.GetProdReg<StringProdRegs>("Mode", "AdaptationManagerGlobal");
            if (mode.Value.Equals("Auto") ||
                mode.Value.Equals("Pause"))
            {
                var currentStepProdReg = arguments.GetProdReg<DoubleProdRegs>("CurrentStep");
                var endStepProdReg = arguments.GetProdReg<DoubleProdRegs>("EndStep");
                deltaSteps = endStepProdReg.Value - currentStepProdReg.Value;
                gainAdaptation.ForEach((i, j) => gainAdaptation[i][j] = Math.Floor(changeOfStepProdReg.Value[i][j] * deltaSteps));
            }

            return gainAdaptation;
        }

        private static double Clip(double value, double min, double max)
        {
            return Math.Min(Math.Max(value, min), max);
        }

        /// <summary>
        /// Upper kneepoint limits per frequency, used by LimitDeltaKp. A count of 16 has its own
        /// table, 24 with speech-shaped kneepoints has another, and every other case gets the
        /// default 24-entry table.
        /// </summary>
        private static int[] GetMaxDeltaKp(int nFrequencies, bool useSpeechShapedKps)
        {
            int[] maxDeltaKp;
            if (nFrequencies == 16)
            {
                maxDeltaKp = new[] { 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 58, 57, 56, 54, 55, 55 };
            }
            else if (nFrequencies == 24 && useSpeechShapedKps)
            {
                maxDeltaKp = new[] { 48, 49, 49, 48, 45, 42, 40, 39, 38, 38, 39, 39, 40, 40, 40, 40, 39, 37, 36, 35, 34, 33, 33, 32 };
            }
            else
            {
                maxDeltaKp = new[] { 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 59, 58, 58, 57, 56, 56, 55, 54, 55, 55, 55, 55 };
            }

            return maxDeltaKp;
        }
    }
}
