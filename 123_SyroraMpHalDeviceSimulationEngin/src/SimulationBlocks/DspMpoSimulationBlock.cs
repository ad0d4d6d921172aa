/*
 * Simulates the MPO limiter on a complex (channel, vector) matrix signal. Simulate checks the
 * input type and hands the values to GetMpo, which estimates a level and applies a limiting gain
 * back onto the same input arrays. GetMpo scales a copy of channel 0 by 1/√2, sums it into bands
 * through the control-path and MPO band maps, overlap-sums the bands with GenericOverlapSum and
 * takes magnitudes. A pure-tone or white-noise helper turns those magnitudes into a calibrated dB
 * level, which is probed, mapped to channels and compared with the MPO and technical limits. The
 * resulting dB gains are converted to linear, mapped to gain-path channels and multiplied into the
 * input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks
{
    internal class DspMpoSimulationBlock : ISimulationBlock
    {
        private readonly DspMpoSettings settings;

        internal DspMpoSimulationBlock(DspMpoSettings settings)
        {
            this.settings = settings;
        }

        public Signal Simulate(Signal inputGeneric, IList<Probe> probePoints)
        {
            // Only SingleChannelComplexMatrixSignal is accepted, and the pattern also binds it to
            // input.
            if (inputGeneric is not SingleChannelComplexMatrixSignal input)
            {
                throw new ArgumentException("Input type mismatch! The type should be " + typeof(SingleChannelComplexMatrixSignal).FullName);
            }

            // GetMpo writes the gain into input.Values itself, so the output's Values are the
            // input's own arrays, not a copy.
            Complex[][] mpoLevel = GetMpo(input.Values, input.SignalType, probePoints, settings.ProbeNames);
            SingleChannelComplexMatrixSignal output = new()
            {
                Values = mpoLevel,
                Frequencies = inputGeneric.Frequencies,
                SignalType = inputGeneric.SignalType
            };

            return output;
        }

        /// <summary>
        /// Computes the complex MPO level which is the product of the input level estimate and the gain.
        /// </summary>
        /// <param name="mpoInputLevel">
        /// Complex MPO input level is expected in the format complex (channel, vector), i.e. in the synthesis output format.
        /// Only 1 and 2 input channels are supported.
        /// </param>
        /// <param name="inputSignalType"></param>
        /// <param name="probePoints"> Probe collection </param>
        /// <param name="probeNames"> Names of the probes to be collected</param>
        internal Complex[][] GetMpo(Complex[][] mpoInputLevel, SignalType inputSignalType, IList<Probe> probePoints, string[] probeNames)
        {
            // ToArray copies only the outer array. Replacing row 0 below leaves the caller's row 0
            // untouched, while the other rows are still shared with mpoInputLevel.
            Complex[][] mpoInputLevelScaled = mpoInputLevel.ToArray();

            double reciprocalSqrt2 = 1.0 / Math.Sqrt(2.0);
            // Only channel 0 is scaled by 1/√2 (about 0.7071) before band summing. The scaled copy
            // feeds the level estimate only, not the gain applied at the end.
            mpoInputLevelScaled[0] = mpoInputLevelScaled[0]
                .Select(x => x * reciprocalSqrt2)
                .ToArray();

            Complex[][] inputLevelBands = MathLibrary.BandSum(mpoInputLevelScaled, settings.CtrlpathMap);
            Complex[][] mpoBands = MathLibrary.BandSum(inputLevelBands, settings.Mpo.BsMap);
            Complex[][] mpoOverlapSum = GenericOverlapSum(mpoBands, settings.Mpo.OsStartIdx, settings.Mpo.OsStopIdx);

            // Magnitude of each overlap sum. These become the input to the dB conversion and
            // calibration in the helpers below.
            double[][] mpoLevel = mpoOverlapSum
                .Select(vector => vector.Select(Complex.Abs).ToArray())
                .ToArray();

            double[][] mpoLevelCalibrated;

            // Any signal type other than pure tone or white noise throws NotImplementedException
            // here, before any gain is applied.
            switch (inputSignalType)
            {
                case SignalType.PureToneComplex:
                    mpoLevelCalibrated = GetPureToneMpoLevelCalib(mpoLevel, probePoints, probeNames);
                    break;
                case SignalType.WhiteNoiseComplex:
                    mpoLevelCalibrated = GetBroadbandMpoLevelCalib(mpoLevel, probePoints, probeNames);
                    break;
                default:
                    throw new NotImplementedException();
            }

            // The probe holds the calibrated level before it is mapped to channels.
            probePoints.AddProbe(probeNames, $"mpoLevel", mpoLevelCalibrated);

            // A deep copy of the mapped calibrated level, with one row per channel, which the
            // limiter loop reads.
            double[][] mpoLevelSelected = MathLibrary.DeepCopy(
                MathLibrary.SelectUsingMap(mpoLevelCalibrated,
                settings.Mpo.Map));
            // ret starts at zero and becomes the per-channel sum of the three output corrections
            // in dB. Each correction array needs at least mpoLevelSelected.Length entries.
            double[] ret = new double[mpoLevelSelected.Length];

            MathLibrary.AddInPlace(ret, settings.CalibOutputCorrection["ReceiverSpeaker"]);
            MathLibrary.AddInPlace(ret, settings.CalibOutputCorrection["AcousticsAndVent"]);
            MathLibrary.AddInPlace(ret, settings.CalibOutputCorrection["EarAnatomy"]);

            double[] mpoTechValueMapping = settings.Mpo.TechValue;
            double[] mpoLimiterGainIntraChannel = new double[mpoLevelSelected.Length];
            double[] mpoLimiterHeadroom = new double[mpoLevelSelected.Length];

            // The outer loop runs over vector positions and the inner loop over channels. All
            // channel gains for one position are computed before any of them is applied.
            for (int channelVectorIndex = 0; channelVectorIndex < mpoLevelSelected[0].Length; channelVectorIndex++)
            {
                for (int channelIndex = 0; channelIndex < mpoLevelSelected.Length; channelIndex++)
                {
                    // Headroom is how far the level exceeds the MPO Value, capped at 0, plus the
                    // corrections. For example, Value 100, level 105 and corrections summing to 2
                    // give min(-5, 0) + 2 = -3.
                    mpoLimiterHeadroom[channelIndex] = Math.Min(settings.Mpo.Value[channelIndex] - mpoLevelSelected[channelIndex][channelVectorIndex], 0.0);
                    mpoLimiterHeadroom[channelIndex] += ret[channelIndex];

                    // This refers to the same array, not a copy, so it reads the headroom just
                    // written.
                    double[] mpoLimiterHeadroomCopy = mpoLimiterHeadroom;
                    // The technical limit is checked against the level shifted by the headroom,
                    // and the headroom is then added back. With the numbers above, TechValue 100
                    // gives min(100 - 102, 0) + (-3) = -5 dB, while TechValue 110 leaves -3 dB.
                    mpoLimiterGainIntraChannel[channelIndex] = Math.Min(mpoTechValueMapping[channelIndex] - (mpoLevelSelected[channelIndex][channelVectorIndex] + mpoLimiterHeadroomCopy[channelIndex]), 0.0);
                    mpoLimiterGainIntraChannel[channelIndex] += mpoLimiterHeadroomCopy[channelIndex];

                    if (settings.SndEnhaBwReductionEnable)
                    {
                        // Optional bandwidth reduction adds a further per-channel dB offset to the
                        // gain.
                        mpoLimiterGainIntraChannel[channelIndex] += settings.SndEnhaBandwidthReduction[channelIndex];
                    }
                }

                double[] mpoLimiterGainIntraChannelCalc = mpoLimiterGainIntraChannel;
                // An intermediate gain is formed from the per-channel dB gains using
                // SndEnhaAlphaBwReduction. It is then converted to linear and mapped to gain-path
                // channels with GainpathMap.
                double[] bandwidthGainIntraChannel = GainHelper.ComputeIntermediateGain(settings.SndEnhaAlphaBwReduction, mpoLimiterGainIntraChannelCalc);
                MathLibrary.FromDbToLinearInPlace(bandwidthGainIntraChannel);
                double[] gainChannelBased = MathLibrary.SelectUsingMap(bandwidthGainIntraChannel, settings.GainpathMap);

                switch (inputSignalType)
                {
                    case SignalType.PureToneComplex:
                        // For a pure tone, each channel is scaled only at the current vector
                        // position.
                        for (int channelIndex = 0; channelIndex < mpoInputLevel.Length; channelIndex++)
                        {
                            double gain = gainChannelBased[channelIndex];
                            // Channel 0's linear gain is capped at 1, so it can only attenuate;
                            // other channels keep the mapped gain as is.
                            if (channelIndex == 0)
                            {
                                gain = Math.Min(gain, 1);
                            }

                            mpoInputLevel[channelIndex][channelVectorIndex] *= gain;
                        }

                        break;
                    case SignalType.WhiteNoiseComplex:
                        // For white noise, each channel's whole row is scaled by its gain once per
                        // vector position of the outer loop.
                        for (int channelIndex = 0; channelIndex < mpoInputLevel.Length; channelIndex++)
                        {
                            for (int frequencyIndex = 0; frequencyIndex < mpoInputLevel[0].Length; frequencyIndex++)
                            {
                                double gain = gainChannelBased[channelIndex];
                                if (channelIndex == 0)
                                {
                                    gain = Math.Min(gain, 1);
                                }

                                mpoInputLevel[channelIndex][frequencyIndex] *= gain;
                            }
                        }

                        break;
                    default:
                        throw new NotImplementedException();
                }
            }

            // Returns the caller's arrays with the gain applied. Row 0 here is the unscaled
            // original, not the 1/√2 copy.
            return mpoInputLevel;
        }

        private double[][] GetBroadbandMpoLevelCalib(double[][] mpoLevel, IList<Probe> probePoints, string[] probeNames)
        {
            // For broadband input, the magnitudes are combined by root-sum-square and run through
            // the Rayleigh level estimator with the MPO attack and release coefficients.
            double[] rss = MathLibrary.RootSumSquare(mpoLevel);
            double[][] levelEstGenOutRms = LevelEstimatorHelper.ComputeLeReyleigh(settings.Mpo.LeAtkCoef, settings.Mpo.LeRelCoef, rss);

            // Every row gets an equal weight of 1 in the normal level estimate.
            double[] channelWeights = Enumerable.Repeat(1.0, mpoLevel.Length).ToArray();

            // note that levelEstGenOutRms[0] is lev_est_gen_out_rms and levelEstGenOutRms[1] is p_norm_states_out
            double[] mpoLevelUncalibrated = LevelEstimatorHelper.ComputeLeNormal(channelWeights, settings.Mpo.OgleRelMinval, levelEstGenOutRms[0], levelEstGenOutRms[1]);

            // convert to dB
            // --------------------------------
            MathLibrary.SafeToDbInPlace(mpoLevelUncalibrated, 20.0);
            // The uncalibrated probe is in dB, before the calibration offset is added.
            probePoints.AddProbe(probeNames, $"mpoLevelUncalibrated", mpoLevelUncalibrated);

            // compensate for OG_GAIN
            // --------------------------------
            double[] ogCalibValues = settings.Mpo.OgleCalibValue;
            MathLibrary.AddInPlace(mpoLevelUncalibrated, ogCalibValues);

            // Each calibrated value becomes a one-element row, so the result has the same jagged
            // shape as the pure-tone path.
            double[][] mpoLevelCalib = new double[mpoLevelUncalibrated.Length][];

            for (int i = 0; i < mpoLevelUncalibrated.Length; i++)
            {
                mpoLevelCalib[i] = new double[] { mpoLevelUncalibrated[i] };
            }

            return mpoLevelCalib;
        }

        private double[][] GetPureToneMpoLevelCalib(double[][] mpoLevel, IList<Probe> probePoints, string[] probeNames)
        {
            // For a pure tone, each magnitude is converted to dB in place, so mpoLevel itself
            // becomes the result after calibration.
            MathLibrary.SafeToDbInPlace(mpoLevel, 20.0);
            probePoints.AddProbe(probeNames, $"mpoLevelUncalibrated", mpoLevel);

            // compensate for OG_GAIN
            // --------------------------------
            double[] ogCalibValues = settings.Mpo.OgleCalibValue;
            MathLibrary.AddInPlace(mpoLevel, ogCalibValues);

            return mpoLevel;
        }

        /// <summary>
        /// Performs overlap-sum processing to select the required MPO inputs in the format complex (bandchannel,vector)
        /// </summary>
        private static Complex[][] GenericOverlapSum(Complex[][] overlapsumIn, int[] osStartIdx, int[] osStopIdx)
        {
            // There is one output row per start index, so osStopIdx needs at least as many
            // entries.
            int overlapSettingLength = osStartIdx.Length;
            Complex[][] overlapSettingSum = new Complex[overlapSettingLength][];

            // Rows start through stop are summed element by element, with stop inclusive. For
            // example, start 2 and stop 4 add rows 2, 3 and 4.
            for (int overlapIndex = 0; overlapIndex < overlapSettingLength; overlapIndex++)
            {
                // Output row length follows input row overlapIndex, so no summed row may be longer
                // than that row.
                overlapSettingSum[overlapIndex] = Enumerable.Repeat(Complex.Zero, overlapsumIn[overlapIndex].Length).ToArray();

                // Loop from osStartIdx[idx exp] to osStopIdx[idx exp]
                for (int frequencyIndex = osStartIdx[overlapIndex]; frequencyIndex <= osStopIdx[overlapIndex]; frequencyIndex++)
                {
                    for (int vectorIndex = 0; vectorIndex < overlapsumIn[frequencyIndex].Length; vectorIndex++)
                    {
                        overlapSettingSum[overlapIndex][vectorIndex] += overlapsumIn[frequencyIndex][vectorIndex];
                    }
                }
            }

            return overlapSettingSum;
        }
    }
}
