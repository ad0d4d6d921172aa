/*
 * Limits a single-channel complex band matrix to MPO targets and scales it in place. GetMpo
 * estimates a per-band dB level in one of two ways. For Mpo.Generation below 3.0 it uses
 * band-summed complex amplitudes with dB factor 20; from 3.0 onward it uses summed squared
 * magnitudes with factor 10. Each way has its own pure-tone and broadband calibration helper.
 * Levels picked through Mpo.Map are compared with Mpo.Value and Mpo.TechValue to form a dB
 * reduction that carries the output calibration corrections, and that reduction plus
 * SndEnhaBandwidthReduction2 becomes linear per-row gains. GenericOverlapSum groups rows by start
 * and stop index lists for both estimation paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks
{
    internal class DspMpo24BwReductionSimulationBlockFactory : SimulationBlockFactoryBase<DspMpo24BwReductionSettings>
    {
        /// <summary>
        /// The as cast yields null when the settings are of another type.
        /// </summary>
        public override ISimulationBlock Create(Settings settings)
        {
            return new DspMpo24BwReductionSimulationBlock(settings as DspMpo24BwReductionSettings);
        }
    }

    internal class DspMpo24BwReductionSimulationBlock : ISimulationBlock
    {
        private readonly DspMpo24BwReductionSettings settings;

        internal DspMpo24BwReductionSimulationBlock(DspMpo24BwReductionSettings settings)
        {
            this.settings = settings;
        }

        public Signal Simulate(Signal inputGeneric, IList<Probe> probePoints)
        {
            if (!(inputGeneric is SingleChannelComplexMatrixSignal input))
            {
                throw new ArgumentException("Input type mismatch! The type should be " +
                                            typeof(SingleChannelComplexMatrixSignal).FullName);
            }

            // GetMpo scales input.Values in place and returns the same array, which becomes the
            // output's Values.
            Complex[][] mpoLevel = this.GetMpo(input.Values ,input.SignalType, probePoints, this.settings.ProbeNames);

            var returnSignal = new SingleChannelComplexMatrixSignal();
            returnSignal.Values = mpoLevel;
            returnSignal.Frequencies = inputGeneric.Frequencies;
            returnSignal.SignalType = inputGeneric.SignalType;
            return returnSignal;
        }

        internal Complex[][] GetMpo(Complex[][] mpoInputLevel, SignalType inputSignalType, IList<Probe> probePoints,
            string[] probeNames)
        {
            // This is a shallow copy of the outer array: replacing row 0 below leaves the caller's
            // row 0 untouched, and the other rows are shared but only read.
            var transMpoInputLevel = mpoInputLevel.ToArray();
            // The factor 1/√2 ≈ 0.7071 on row 0 affects only the level estimate; the gains are
            // later applied to the unscaled input.
            var k = 1 / Math.Sqrt(2);
            transMpoInputLevel[0] = transMpoInputLevel[0].Select(x => x * k).ToArray();

            double[][] result;
            var generationVersion3 = new Version(3, 0);
            // Mpo.Generation chooses the level estimator; settings.Generation, checked separately
            // below, chooses the gain mapping, so the two can differ.
            if (this.settings.Mpo.Generation < generationVersion3)
            {
                // Rows are band-summed as complex values through CtrlpathMap and then BsMap,
                // overlap-summed, and only then reduced to magnitudes, so phases can cancel within
                // a group.
                var ctrlPath = MathLibrary.BandSum(transMpoInputLevel, this.settings.CtrlpathMap);
                var bandWiseSum = MathLibrary.BandSum(ctrlPath, this.settings.Mpo.BsMap);
                var overlapSummedMax = GenericOverlapSum(bandWiseSum, this.settings.Mpo.OsStartIdx, this.settings.Mpo.OsStopIdx);
                result = overlapSummedMax.Select(vector => vector.Select(Complex.Abs).ToArray()).ToArray();
            }
            else
            {
                // Each element becomes its squared magnitude, so the overlap sum adds powers and
                // phase has no effect.
                var command = transMpoInputLevel
                    .Select(vector => vector.Select(x => Math.Pow(Complex.Abs(x), 2)).ToArray())
                    .ToArray();

                result = GenericOverlapSum(command, this.settings.Mpo.RmsOsStartIdx, this.settings.Mpo.RmsOsStopIdx);
            }

            double[][] pre;
            switch (inputSignalType)
            {
                case SignalType.Tone:
                    if (this.settings.Mpo.Generation < generationVersion3)
                    {
                        pre = this.GetPureToneMpoLevelCalib(result, probePoints, probeNames);
                    }
                    else
                    {
                        pre = this.GetPureToneMpoLevelCalib_Rms(result, probePoints, probeNames);
                    }

                    break;

                case SignalType.Broadband:
                    if (this.settings.Mpo.Generation < generationVersion3)
                    {
                        pre = this.GetBroadbandMpoLevelCalib(result, probePoints, probeNames);
                    }
                    else
                    {
                        pre = this.GetBroadbandMpoLevelCalib_Rms(result);
                    }

                    break;

                default:
                    throw new NotImplementedException();
            }

            probePoints.AddProbe(probeNames, "mpoLevel", pre);

            // Rows of pre are picked through Mpo.Map; the loop below reads
            // mpoBands[iBand][bandIdx] as the level of band iBand for column bandIdx.
            var mpoBands = MathLibrary.DeepCopy(MathLibrary.SelectUsingMap(pre, this.settings.Mpo.Map));
            // Starts at zero and sums three output corrections, giving one dB offset per band that
            // is added to every reduction.
            var mpoCalibOutput = new double[mpoBands.Length];
            MathLibrary.AddInPlace(mpoCalibOutput, settings.CalibOutputCorrection["ReceiverSpeaker"]);
            MathLibrary.AddInPlace(mpoCalibOutput, settings.CalibOutputCorrection["AcousticsAndVent"]);
            MathLibrary.AddInPlace(mpoCalibOutput, settings.CalibOutputCorrection["EarAnatomy"]);

            var mpoTechValue = this.settings.Mpo.TechValue;

            var mpoLevelFinal = new double[mpoBands.Length];
            var mpoReductionVector = new double[mpoBands.Length];
            // bandIdx walks columns: there is one pass per tone column, and a single pass when the
            // broadband helpers return one-element rows.
            for (var bandIdx = 0; bandIdx < mpoBands[0].Length; bandIdx++)
            {
                // Calculate the limits for the selected generation.
                for (var iBand = 0; iBand < mpoBands.Length; iBand++)
                {
                    // Stage one is negative when the level exceeds Mpo.Value and zero otherwise,
                    // then shifted by the output correction. Example: Value 100, level 105 and
                    // correction 2 give min(−5, 0) + 2 = −3.
                    mpoReductionVector[iBand] = Math.Min(
                        this.settings.Mpo.Value[iBand] - mpoBands[iBand][bandIdx], 0);
                    mpoReductionVector[iBand] += mpoCalibOutput[iBand];
                    
                    // Stage two checks the level after stage one against TechValue and adds any
                    // further cut. Continuing the example, TechValue 104 gives min(104 − 102, 0) =
                    // 0 and a final −3; TechValue 100 gives −2 and a final −5.
                    mpoLevelFinal[iBand] = Math.Min(
                        mpoTechValue[iBand] - (mpoBands[iBand][bandIdx] + mpoReductionVector[iBand]), 0);
                    
                    mpoLevelFinal[iBand] += mpoReductionVector[iBand];
                }

                double[] calib;

                if (this.settings.Generation < new Version(3, 0))
                {
                    var intermediateGain = GainHelper.ComputeIntermediateGain(
                        this.settings.GainpathAlpha, mpoLevelFinal
                    );
                    
                    // SndEnhaBandwidthReduction2 is added in dB before conversion in both
                    // branches.
                    MathLibrary.AddInPlace(intermediateGain, this.settings.SndEnhaBandwidthReduction2);
                    
                    MathLibrary.FromDbToLinearInPlace(intermediateGain);
                    
                    calib = MathLibrary.SelectUsingMap(intermediateGain, this.settings.GainpathMap);
                    // Solution to avoid overshoot for frequencies below first gain calculation frequency
                    calib[0] = Math.Min(calib[0], 1.0);
                }
                else
                {
                    // Adding mpoLevelFinal to a zero array makes a copy, so the in-place additions
                    // below leave mpoLevelFinal as computed.
                    var gainLimit = new double[mpoLevelFinal.Length];
                    MathLibrary.AddInPlace(gainLimit, mpoLevelFinal);
                    
                    MathLibrary.AddInPlace(gainLimit, this.settings.SndEnhaBandwidthReduction2);
                    
                    MathLibrary.FromDbToLinearInPlace(gainLimit);
                    
                    calib = MathLibrary.SelectUsingMap(gainLimit, this.settings.CtrlpathMap);
                }

                switch (inputSignalType)
                {
                    case SignalType.Tone:
                        for (int iBand = 0; iBand < mpoInputLevel.Length; iBand++)
                        {
                            double targetGain = calib[iBand];
                            // Only column bandIdx is scaled, one gain per row, so calib needs at
                            // least as many entries as mpoInputLevel has rows.
                            mpoInputLevel[iBand][bandIdx] *= targetGain;
                        }
                        break;

                    case SignalType.Broadband:
                        for (int bandIdx2 = 0; bandIdx2 < mpoInputLevel.Length; bandIdx2++)
                        {
                            for (var channelIdx = 0; channelIdx < mpoInputLevel[0].Length; channelIdx++)
                            {
                                double targetGain = calib[bandIdx2];
                                mpoInputLevel[bandIdx2][channelIdx] *= targetGain;
                            }
                        }
                        break;

                    default:
                        throw new NotImplementedException();
                }
            }

            return mpoInputLevel;
        }
        
        /// <summary>
        /// Combines the rows with RootSumSquare and feeds the result through ComputeLeReyleigh and
        /// then ComputeLeNormal with unit weights. It converts to dB with factor 20, probes the
        /// uncalibrated value and adds OgleCalibValue, and each result row holds one value.
        /// </summary>
        private double[][] GetBroadbandMpoLevelCalib(double[][] mpoLevel, IList<Probe> probePoints, string[] probeNames)
        {
            // Nb of bands changed from 32 to 1
            var outSqrt = MathLibrary.RootSumSquare(mpoLevel);

            var L_e_AtkRel = LevelEstimatorHelper.ComputeLeReyleigh(
                this.settings.Mpo.LeAtkCoef, this.settings.Mpo.LeRelCoef, outSqrt);

            var N = Enumerable.Repeat(1.0, mpoLevel.Length).ToArray();

            var L_e_OGdeG = LevelEstimatorHelper.ComputeLeNormal(
                N, this.settings.Mpo.OgleRelMinval, L_e_AtkRel[0], L_e_AtkRel[1]);

            MathLibrary.SafeToDbInPlace(L_e_OGdeG, 20);

            probePoints.AddProbe(probeNames, "mpoLevelUncalibrated", L_e_OGdeG);

            var mpoCalibValue = this.settings.Mpo.OgleCalibValue;

            MathLibrary.AddInPlace(L_e_OGdeG, mpoCalibValue);

            var result = new double[L_e_OGdeG.Length][];
            for (int i = 0; i < L_e_OGdeG.Length; i++)
            {
                result[i] = new double[] { L_e_OGdeG[i] };
            }

            return result;
        }
        
        /// <summary>
        /// Scales each power value by a dB offset, result[i] = mpoLevel[i] · 10^(offset[i]/10):
        /// offset 3 gives ×1.995 and −10 gives ×0.1. The output length follows offset, so mpoLevel
        /// must be at least as long.
        /// </summary>
        private double[] ApplyLevelOffset(double[] mpoLevel, double[] offset)
        {
            double[] result = new double[offset.Length];

            for(int i = 0; i < result.Length; i++)
            {
                result[i] = mpoLevel[i] * Math.Pow(10, offset[i] / 10);
            }

            return result;
        }

        /// <summary>
        /// Broadband RMS path: sums each row's powers across all columns and applies the smooth and
        /// fast noise offsets. It converts both to dB with factor 10, combines the smooth levels
        /// through MathLibrary.Max with the loudest fast level less MaxBandLvlDiff, adds
        /// RmsCalibValue and returns one-element rows.
        /// </summary>
        private double[][] GetBroadbandMpoLevelCalib_Rms(double[][] mpoBands)
        {
            var bandSum = mpoBands.Select(row => row.Sum()).ToArray();

            double[] mpoSmooth = this.ApplyLevelOffset(bandSum,
                settings.Mpo.RmsNoiseOffsetSmooth);

            double[] mpoFast = this.ApplyLevelOffset(bandSum,
                this.settings.Mpo.RmsNoiseOffsetFast);

            MathLibrary.SafeToDbInPlace(mpoSmooth, 10);
            MathLibrary.SafeToDbInPlace(mpoFast, 10);

            var rmsSummed =
                MathLibrary.Max(mpoSmooth,
                    MathLibrary.Subtract(
                        mpoFast.Max(),
                        this.settings.Mpo.MaxBandLvlDiff));

            MathLibrary.AddInPlace(rmsSummed, this.settings.Mpo.RmsCalibValue);

            double[][] result = new double[rmsSummed.Length][];
            for (int i = 0; i < rmsSummed.Length; i++)
            {
                result[i] = new double[] { rmsSummed[i] };
            }

            return result;
        }
        
        /// <summary>
        /// Converts in place, so the array passed in is the one returned; these are amplitude
        /// values, hence factor 20.
        /// </summary>
        private double[][] GetPureToneMpoLevelCalib(double[][] mpoLevel, IList<Probe> probePoints, string[] probeNames)
        {
            MathLibrary.SafeToDbInPlace(mpoLevel, 20);
            probePoints.AddProbe(probeNames, "mpoLevelUncalibrated", mpoLevel);

            var mpoCalibValue = settings.Mpo.OgleCalibValue;
            MathLibrary.AddInPlace(mpoLevel, mpoCalibValue);

            return mpoLevel;
        }

        /// <summary>
        /// Counterpart for the RMS path's power values: factor 10 and RmsCalibValue instead of
        /// OgleCalibValue.
        /// </summary>
        private double[][] GetPureToneMpoLevelCalib_Rms(double[][] mpoLevel, IList<Probe> probePoints, string[] probeNames)
        {
            MathLibrary.SafeToDbInPlace(mpoLevel, 10);
            probePoints.AddProbe(probeNames, "mpoLevelUncalibrated", mpoLevel);

            var mpoCalibValue = this.settings.Mpo.RmsCalibValue;
            MathLibrary.AddInPlace(mpoLevel, mpoCalibValue);

            return mpoLevel;
        }
        
        /// <summary>
        /// Builds one output row per start/stop pair by summing input rows osStartIdx[i] through
        /// osStopIdx[i] inclusive, element by element. Example: starts {0, 1} and stops {1, 3} give
        /// row 0 = in0 + in1 and row 1 = in1 + in2 + in3. Output row i takes its length from input
        /// row i, so the input needs at least as many rows as pairs.
        /// </summary>
        private static double[][] GenericOverlapSum(double[][] overlapsumIn, int[] osStartIdx, int[] osStopIdx)
        {
            int osLength = osStartIdx.Length;
            var overlapsumMax = new double[osLength][];
            for (int i = 0; i < osLength; i++)
            {
                overlapsumMax[i] = new double[overlapsumIn[i].Length];
                for (int j = osStartIdx[i]; j <= osStopIdx[i]; j++)
                {
                    for (int k = 0; k < overlapsumIn[j].Length; k++)
                    {
                        overlapsumMax[i][k] += overlapsumIn[j][k];
                    }
                }
            }

            return overlapsumMax;
        }

        /// <summary>
        /// Complex overload with the same index rules; summing before any magnitude is taken keeps
        /// the phase in the sums.
        /// </summary>
        private static Complex[][] GenericOverlapSum(Complex[][] overlapsumIn, int[] osStartIdx, int[] osStopIdx)
        {
            int osLength = osStartIdx.Length;
            var overlapsumMax = new Complex[osLength][];
            for (int i = 0; i < osLength; i++)
            {
                overlapsumMax[i] = Enumerable.Repeat(Complex.Zero, overlapsumIn[i].Length).ToArray();
                for (int j = osStartIdx[i]; j <= osStopIdx[i]; j++)
                {
                    for (int k = 0; k < overlapsumIn[j].Length; k++)
                    {
                        overlapsumMax[i][k] += overlapsumIn[j][k];
                    }
                }
            }

            return overlapsumMax;
        }

    }
}
