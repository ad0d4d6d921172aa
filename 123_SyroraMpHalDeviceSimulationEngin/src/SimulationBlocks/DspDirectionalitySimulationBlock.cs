/*
 * Combines a front and a rear complex filterbank level into one directional level. Simulate checks
 * the input and passes the front through when there is no rear. Otherwise it calls the internal
 * overload. That overload builds per-channel front and rear weights from the settings, maps them
 * onto filterbank channels, scales each level in place and adds rear into front. The modified
 * front arrays are returned with the per-channel larger gain magnitude in dB, and the gains and
 * result are also recorded as probes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks
{
    internal class DspDirectionalitySimulationBlock : ISimulationBlock
    {
        private DspDirectionalitySettings settings;

        internal DspDirectionalitySimulationBlock(DspDirectionalitySettings settings)
        {
            this.settings = settings;
        }

        public Signal Simulate(Signal inputGeneric, IList<Probe> probePoints)
        {
            // The exact-type comparison rejects subclasses of DualChannelComplexMatrixSignal as
            // well as unrelated signals.
            if (inputGeneric.GetType() != typeof(DualChannelComplexMatrixSignal))
            {
                throw new ArgumentException(
                    "Input type mismatch! The type should be " + typeof(DualChannelComplexMatrixSignal).FullName);
            }

            var input = inputGeneric as DualChannelComplexMatrixSignal;
            var output = new SingleChannelComplexMatrixSignalWithDirectionalityGains
            {
                Frequencies = inputGeneric.Frequencies,
                SignalType = inputGeneric.SignalType
            };

            // Without a rear channel the front array itself becomes the output values, and
            // DirectionalityMaxGain is left unset.
            if (input.Rear == null)
            {
                output.Values = input.Front;
            }
            else
            {
                var result = Simulate(input.Front, input.Rear, probePoints);
                output.Values = result.Item1;
                output.DirectionalityMaxGain = result.Item2;
            }

            return output;
        }

        /// <summary>
        /// Both input arrays are scaled in place; the front arrays, after the rear is added into
        /// them, are returned as the first item, and the second item holds the larger front or rear
        /// gain magnitude in dB per weight index.
        /// </summary>
        internal Tuple<Complex[][], double[]> Simulate(
            Complex[][] frontFilterbankLevel,
            Complex[][] rearFilterbankLevel,
            IList<Probe> probePoints)
        {
            var gains = DirGains();
            var dirMaxAinGain = new double[gains.Front.Length];
            for (int i = 0; i < gains.Front.Length; i++)
            {
                // Example: front magnitude 0.5 and rear magnitude 0.8 give 0.8, which the
                // factor-20 conversion below turns into about -1.94 dB.
                dirMaxAinGain[i] = Math.Max(gains.Front[i].Magnitude, gains.Rear[i].Magnitude);
            }
            MathLibrary.SafeToDbInPlace(dirMaxAinGain, 20);

            ApplyGainToFilterBank(gains.Front, frontFilterbankLevel);
            ApplyGainToFilterBank(gains.Rear, rearFilterbankLevel);
            // After this sum the front arrays hold the directional level, so they are reused
            // rather than allocating a new result.
            MathLibrary.SumElementsInPlace(frontFilterbankLevel, rearFilterbankLevel);
            var directionalityLevel = frontFilterbankLevel;

            probePoints.AddProbe(settings.ProbeNames, "frontGain", gains.Front);
            probePoints.AddProbe(settings.ProbeNames, "rearGain", gains.Rear);
            probePoints.AddProbe(settings.ProbeNames, "directionalityLevel", directionalityLevel);

            return new Tuple<Complex[][], double[]>(directionalityLevel, dirMaxAinGain);
        }

        /// <summary>
        /// A null gain leaves the level unchanged.
        /// </summary>
        private void ApplyGainToFilterBank(Complex[] gain, Complex[][] level)
        {
            if (gain != null)
            {
                // Prepare gain
                var gainpathDirLevel = MathLibrary.SelectUsingMap(gain, settings.Dirpath.Map).DeepCopy();
                // The first mapped gain becomes its magnitude capped at 1, so its phase is
                // dropped: 0.6+0.8i gives 1, 0.3+0.4i gives 0.5.
                gainpathDirLevel[0] = (Complex)Math.Min(Complex.Abs(gainpathDirLevel[0]), 1);

                // Apply gain
                for (int channelIndex = 0; channelIndex < level.Length; channelIndex++)
                {
                    // Every row is assumed to be as long as row 0, and each row is scaled by the
                    // gain mapped to its channel index.
                    for (int frameIndex = 0; frameIndex < level[0].Length; frameIndex++)
                    {
                        level[channelIndex][frameIndex] *= gainpathDirLevel[channelIndex];
                    }
                }
            }
        }

        /// <summary>
        /// Returns front and rear weight vectors of length Dirpath.Numchan, already scaled by the
        /// I2siCorrection factor and optionally swapped.
        /// </summary>
        private FrontRearCollection<Complex[]> DirGains()
        {
            // Setup external weights
            FrontRearCollection<Complex[]> gains;

            // In bypass the front weights are all one and the rear all zero, so the rear level is
            // zeroed before the sum.
            if (settings.Dirgain.BeamformerBypass)
            {
                Complex[] w1 = Enumerable.Repeat(Complex.One, settings.Dirpath.Numchan).ToArray();
                Complex[] w2 = Enumerable.Repeat(Complex.Zero, settings.Dirpath.Numchan).ToArray();
                gains = new FrontRearCollection<Complex[]>(){ Front = w1, Rear = w2 };
            }
            else
            {
                Complex[] w11;
                Complex[] w12;
                Complex[] w21;
                Complex[] w22;

                // WeightSwap exchanges roles: W12 becomes the base and W1eo the term scaled by
                // FixedBeta, and likewise W22 and W2eo.
                if (settings.Dirgain.WeightSwap)
                {
                    // If WeightSwap membit is TRUE (used for modfs13k HIHA and MSobL adaption).
                    // NOTE In this case, used gain will be W12
                    w11 = settings.FixedBeamformer["W12"];
                    w12 = settings.FixedBeamformer["W1eo"];
                    w21 = settings.FixedBeamformer["W22"];
                    w22 = settings.FixedBeamformer["W2eo"];
                }
                else
                {
                    // If WeightSwap membit is FALSE (normal operation / current production mode)
                    w11 = settings.FixedBeamformer["W1eo"];
                    w12 = settings.FixedBeamformer["W12"];
                    w21 = settings.FixedBeamformer["W2eo"];
                    w22 = settings.FixedBeamformer["W22"];
                }

                Complex[] w1 = new Complex[settings.Dirpath.Numchan];
                Complex[] w2 = new Complex[settings.Dirpath.Numchan];
                // FixedBeta needs at least Numchan entries; example: w11 = 1, w12 = 0.5, beta =
                // 0.2 gives w1 = 0.9.
                for (int idx = 0; idx < settings.Dirpath.Numchan; idx++)
                {
                    // LMS adaption with constraind on w^T a = 1
                    // w11 = w11 - wb * w12
                    w1[idx] = (w11[idx] - (settings.Dirgain.FixedBeta[idx]) * w12[idx]);

                    // and w21 = w21 - wb * w22
                    w2[idx] = (w21[idx] - (settings.Dirgain.FixedBeta[idx]) * w22[idx]);
                }

                gains = new FrontRearCollection<Complex[]>(){ Front = w1, Rear = w2 };
            }

            // Both vectors get the same linear factor, derived from the single I2siCorrection dB
            // value.
            MathLibrary.MultiplyElementsInPlace(
                gains.Front, MathLibrary.FromDbToLinear(settings.Dirgain.I2siCorrection));
            MathLibrary.MultiplyElementsInPlace(
                gains.Rear, MathLibrary.FromDbToLinear(settings.Dirgain.I2siCorrection));

            // Swapping after the correction exchanges which weights act on the front and rear
            // levels.
            if (settings.Dirgain.GainSwap)
            {
                gains.Swap();
            }

            return gains;
        }
    }
}
