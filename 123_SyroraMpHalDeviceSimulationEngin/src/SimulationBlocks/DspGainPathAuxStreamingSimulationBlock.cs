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
    internal class DspGainPathAuxStreamingSimulationBlockFactory : SimulationBlockFactoryBase<DspGainPathAuxStreamingSettings>
    {
        /// <inheritdoc />
        public override ISimulationBlock Create(Settings settings)
        {
            return new DspGainPathAuxStreamingSimulationBlock(settings as DspGainPathAuxStreamingSettings);
        }
    }

    /// <summary>
    /// Streaming variant of the aux gain path. It has no fitting gains and no max-gain cap, and it
    /// always adds bass boost.
    /// </summary>
    internal class DspGainPathAuxStreamingSimulationBlock : ISimulationBlock
    {
        private readonly DspGainPathAuxStreamingSettings settings;
        private readonly CompressorGain compressorGainBlock;
        private readonly double[] auxShapingParams;

        internal DspGainPathAuxStreamingSimulationBlock(DspGainPathAuxStreamingSettings settings)
        {
            this.settings = settings;
            compressorGainBlock = new CompressorGain(settings.Compressor);

            // Combine AuxOutputCorrection and AuxBassBoost
            auxShapingParams = new double[this.settings.AuxOutputCorrection.Length];
            for (int i = 0; i < auxShapingParams.Length; i++)
            {
                // AuxBassBoost must be at least as long as AuxOutputCorrection.
                auxShapingParams[i] = this.settings.AuxOutputCorrection[i] + this.settings.AuxBassBoost[i];
            }
        }

        /// <summary>
        /// Performs a simulation of the gain path
        /// </summary>
        /// <param name="inputGeneric"></param>
        /// <param name="probePoints"></param>
        /// <returns></returns>
        public Signal Simulate(Signal inputGeneric, IList<Probe> probePoints)
        {
            var input = inputGeneric as SingleChannelComplexMatrixSignal;
            if (input == null)
            {
                throw new ArgumentException(
                    "Input type mismatch! The type should be " + typeof(SingleChannelComplexMatrixSignal).FullName);
            }

            // The input rows are scaled in place, so the caller's input array is changed.
            var outputLevel = this.GainPathResponse(input.Values, inputGeneric.SignalType, probePoints);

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

            // Mixed signals get a gain per column. Audio signals use a single gain from column 0
            // for every frame.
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
                // The offsets start at 0 dB per band, because no fitting gains are used here.
                var outputGain = new double[dbGainpathLevel.Length];

                // When High Freq frequency lowering is not enabled:
                // Attenuate all FC bins above FC bin FlFcBinOrg to simulate default fitting parameters.
                // the FlFcBinOrg is set to FcBin022. In this case gainpath compressor will not normalize
                // HF channel resulting in attenuation of frequencies higher than 7.2kHz.
                if (!settings.FlEnableHF)
                {
                    // FlFcBinOrg is 1-based. The bands from there upward are set to -20 dB, and
                    // this is the only offset besides the shaping.
                    for (int i = settings.FlFcBinOrg - 1; i < outputGain.Length; i++)
                    {
                        outputGain[i] = -20;
                    }
                }

                // dbGainpathLevel = dbGainpathLevel + OutputGain
                MathLibrary.AddInPlace(dbGainpathLevel, outputGain);

                // Add auxOutputCorrection with optional bass boost
                // NOTE: There is no built-in mute towards 20 kHz
                MathLibrary.AddInPlace(dbGainpathLevel, auxShapingParams);

                // Create linear gain response and map it
                double[] gainpathDirLevel;
                // A null Generation counts as 0.0, so it takes the filtered path.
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
                    // This aliases dbGainpathLevel, so the values are converted to linear in
                    // place.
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
                            // Only the current column is scaled; the other columns are handled on
                            // their own iterations.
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
