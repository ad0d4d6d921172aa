using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks.DspGainPath;

namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks
{
    /// <summary>
    /// Simulates the gain path
    /// </summary>
    internal class DspGainPathAuxSimulationBlockFactory : SimulationBlockFactoryBase<DspGainPathAuxSettings>
    {
        /// <inheritdoc />
        public override ISimulationBlock Create(Settings settings)
        {
            return new DspGainPathAuxSimulationBlock(settings as DspGainPathAuxSettings);
        }
    }

    /// <summary>
    /// Aux-input gain path: compressor gain plus fitting gains, shaping and a per-band cap,
    /// converted to a linear per-channel gain.
    /// </summary>
    internal class DspGainPathAuxSimulationBlock : ISimulationBlock
    {
        private readonly DspGainPathAuxSettings settings;
        private readonly CompressorGain compressorGainBlock;
        private readonly double[] auxShapingParams;

        internal DspGainPathAuxSimulationBlock(DspGainPathAuxSettings settings)
        {
            this.settings = settings;
            compressorGainBlock = new CompressorGain(settings.Compressor);

            // Combine AuxOutputCorrection and AuxBassBoost for versions below 7.1
            auxShapingParams = new double[this.settings.AuxOutputCorrection.Length];
            // AuxBassBoost must be at least as long as AuxOutputCorrection.
            for (int i = 0; i < auxShapingParams.Length; i++)
            {
                // A null Generation counts as 0.0, so it takes the older combined path that
                // includes bass boost.
                if ((settings.Generation ?? new Version()) < new Version(7, 1))
                {
                    auxShapingParams[i] = this.settings.AuxOutputCorrection[i] + this.settings.AuxBassBoost[i];
                }
                else
                {
                    auxShapingParams[i] = this.settings.AuxOutputCorrection[i];
                }
            }
        }

        /// <summary>
        /// Performs a simulation of the gain path
        /// </summary>
        /// <param name="inputGeneric"></param>
        /// <returns></returns>
        public Signal Simulate(Signal inputGeneric, IList<Probe> probePoints)
        {
            var input = inputGeneric as SingleChannelComplexMatrixSignal;
            if (input == null)
            {
                throw new ArgumentException(
                    "Input type mismatch! The type should be " + typeof(SingleChannelComplexMatrixSignal).FullName);
            }

            // The input rows are scaled in place by GainPathResponse and returned as
            // output.Values, so the caller's input array is changed.
            Complex[][] outputLevel = this.GainPathResponse(input.Values, inputGeneric.SignalType, probePoints);

            var output = new SingleChannelComplexMatrixSignal();
            output.Values = outputLevel;
            output.Frequencies = inputGeneric.Frequencies;
            output.SignalType = inputGeneric.SignalType;
            return output;
        }

        private Complex[][] GainPathResponse(Complex[][] directionalityLevel, SignalType inputSignalType, IList<Probe> probePoints)
        {
            // Copy the output level
            var outputLevel = directionalityLevel
                .Select(row => row.ToArray())
                .ToArray();

            // Beamformer output scaling with sqrt(2) to match FIXPT reference
            double q = Math.Sqrt(2.0);
            double recipq = 1.0/q;

            //Scaling on the Omnidirectional channel only
            outputLevel[0] = outputLevel[0].Select(x => x * recipq).ToArray();

            // Mapping
            Complex[][] ctrlMappedLevel = MathLibrary.BandSum(outputLevel, settings.Ctrlpath.Map);

            // Compute compressor values
            double[][] compressorBands = compressorGainBlock.GetCompressorBands(ctrlMappedLevel, outputLevel);

            var compressorLevel = ctrlMappedLevel
                .Select(row => row.Select(Complex.Abs).ToArray())
                .ToArray();

            //Add probe for the compressor bands
            probePoints.AddProbe(settings.ProbeNames, "compressorBands", compressorBands);

            double[] compressorBandsRss = MathLibrary.RootSumSquare(compressorBands);
            double[] compressorLevelRss = MathLibrary.RootSumSquare(compressorLevel);

            // Mixed signals get one gain per column. Audio signals get a single gain, computed
            // from column 0, that is applied to all frames.
            int internalColumns;
            switch (inputSignalType)
            {
                case SignalType.Mixed:
                    internalColumns = directionalityLevel[0].Length;
                    break;
                case SignalType.Audio:
                    internalColumns = 1;
                    break;
                default:
                    throw new NotImplementedException();
            }

            for (int externalColumnIndex = 0; externalColumnIndex < internalColumns; externalColumnIndex++)
            {
                //Extract the row
                var compressorSingle = compressorGainBlock.GetCompressorGain(
                    inputSignalType,
                    compressorBands.Select(row => row[externalColumnIndex]).ToArray(),
                    compressorBandsRss,
                    compressorLevel.Select(row => row[externalColumnIndex]).ToArray(),
                    compressorLevelRss);
                double[] dbGainpathLevel = compressorSingle;
                // The gain is copied so that the in-place additions below never change the
                // settings.
                double[] outputGain = settings.Fog.FullOnGain.ToArray();

                // ReferenceTestGain2, when present, replaces ReferenceTestGain rather than being
                // added to it.
                if (settings.Fog.ReferenceTestGain2 != null)
                {
                    MathLibrary.AddInPlace(outputGain, settings.Fog.ReferenceTestGain2);
                }
                else
                {
                    MathLibrary.AddInPlace(outputGain, settings.Fog.ReferenceTestGain);
                }

                MathLibrary.AddInPlace(outputGain, settings.Fog.BuildToHearingLossGain);

                // When High Freq frequency lowering is not enabled:
                // Attenuate all FC bins above FC bin FlFcBinOrg to simulate default fitting parameters.
                // the FlFcBinOrg is set to FcBin022. In this case gainpath compressor will not normalize
                // HF channel resulting in attenuation of frequencies higher than 7.2kHz.
                // The maximum allowed attenuation is 20 dB
                if (!settings.FlEnableHF)
                {
                    // FlFcBinOrg is 1-based. For example, a value of 22 lowers indices 21 and
                    // above by 20 dB, on top of the gains already added.
                    for (int i = settings.FlFcBinOrg - 1; i < outputGain.Length; i++)
                    {
                        outputGain[i] += -20;
                    }
                }

                // dbGainpathLevel = dbGainpathLevel + OutputGain
                MathLibrary.AddInPlace(dbGainpathLevel, outputGain);

                // Add auxOutputCorrection with optional bass boost
                // NOTE: There is no built-in mute towards 20 kHz
                MathLibrary.AddInPlace(dbGainpathLevel, auxShapingParams);

                // Limit output to max gain
                for (int idx = 0; idx < dbGainpathLevel.Length; idx++)
                {
                    // The cap is applied in dB, after all offsets, so no band exceeds
                    // AuxPathMaxGain.
                    dbGainpathLevel[idx] = Math.Min(dbGainpathLevel[idx], settings.AuxPathMaxGain[idx]);
                }

                // Create linear gain response and map it
                double[] gainpathDirLevel;
                // A null Generation counts as 0.0, which selects the filtered path here.
                if ((settings.Generation ?? new Version()) < new Version(3, 0))
                {
                    // Filter and clip the gain path output signal per band
                    // filteredPath = C(z)•C^H(z)•dbL(z)
                    var intermediateGain = GainHelper.ComputeIntermediateGain(settings.GainpathAlpha, dbGainpathLevel);

                    // Compute linear gain
                    MathLibrary.FromDbToLinearInPlace(intermediateGain);

                    // Mapping
                    gainpathDirLevel = MathLibrary.SelectUsingMap(intermediateGain, settings.GainpathMap);

                    // Channel 0 is capped at unity linear gain on this path only.
                    gainpathDirLevel[0] = Math.Min(gainpathDirLevel[0], 1);
                }
                else
                {
                    // This aliases dbGainpathLevel, so the dB values are overwritten in place by
                    // linear ones.
                    var linearGain = dbGainpathLevel;

                    // Compute linear gain
                    MathLibrary.FromDbToLinearInPlace(linearGain);

                    // Mapping
                    gainpathDirLevel = MathLibrary.SelectUsingMap(linearGain, settings.Ctrlpath.Map);
                }

                // Create and apply gain
                switch (inputSignalType)
                {
                    case SignalType.Mixed:
                        for (int channelIndex = 0; channelIndex < directionalityLevel.Length; channelIndex++)
                        {
                            // In Mixed mode each column gets its own gain. Only the current column
                            // is touched, so the other columns are scaled on their own iterations.
                            directionalityLevel[channelIndex][externalColumnIndex] *= gainpathDirLevel[channelIndex];
                        }
                        break;
                    case SignalType.Audio:
                        //All channels have the same gain
                        for (int iChannel = 0; iChannel < directionalityLevel.Length; iChannel++)
                        {
                            for (int iFrame = 0; iFrame < directionalityLevel[0].Length; iFrame++)
                            {
                                directionalityLevel[iChannel][iFrame] *= gainpathDirLevel[iChannel];
                            }
                        }
                        break;
                    default:
                        throw new NotImplementedException();
                }
            }

            return directionalityLevel;
        }
    }
}
