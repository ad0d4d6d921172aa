using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks.DspAnalysis;

namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks
{
    /// <summary>
    /// Simulates the frequency lowering block
    /// </summary>
    internal class DspFrequencyLoweringSimulationBlockFactory :
        SimulationBlockFactoryBase<DspFrequencyLoweringSettings>
    {
        /// <inheritdoc />
        public override ISimulationBlock Create(Settings settings)
        {
            return new DspFrequencyLoweringSimulationBlock(settings as DspFrequencyLoweringSettings);
        }
    }

    /// <summary>
    /// Adds rotated, scaled copies of high-frequency source rows into lower sink rows.
    /// SetFilterbank must be called before Simulate runs with FlEnable on audio input, otherwise
    /// filterbank is null.
    /// </summary>
    internal class DspFrequencyLoweringSimulationBlock : ISimulationBlock
    {
        private readonly DspFrequencyLoweringSettings settings;
        private GenericFilterbank filterbank;

        internal DspFrequencyLoweringSimulationBlock(DspFrequencyLoweringSettings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Performs a simulation of the frequency lowering block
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
            // Non-audio signals, or a disabled block, are returned unchanged as the same instance.
            if (settings.FlEnable && inputGeneric.SignalType == SignalType.Audio)
            {
                //Copy the input level
                var outputLevel = input.Values
                    .Select(row => row.ToArray())
                    .ToArray();

                // Compute Frequency Lowering for the Supported Regions (unsupported = 0)
                for (int iMap = 0; iMap < settings.FlFTmap[0].Length; iMap++)
                {
                    if (settings.FlFTmap[3][iMap] != 0)
                    {
                        // Each band has two sink rows, 2b and 2b+1. For example, band 3 feeds rows
                        // 6 and 7.
                        int sinkIdx = 2 * settings.FlFTmap[0][iMap];
                        int sourceIdx = settings.FlFTmap[1][iMap];
                        // Sources are always read from the unmodified input, so earlier additions
                        // never feed later ones. Contributions that land on the same sink
                        // accumulate.
                        outputLevel = ComputeFlLevel(
                            input.Values, outputLevel, sourceIdx, sinkIdx, filterbank.Response(inputGeneric.Frequencies));
                    }
                    if (settings.FlFTmap[4][iMap] != 0)
                    {
                        int sinkIdx = 2 * settings.FlFTmap[0][iMap] + 1;
                        int sourceIdx = settings.FlFTmap[2][iMap];
                        outputLevel = ComputeFlLevel(
                            input.Values, outputLevel, sourceIdx, sinkIdx, filterbank.Response(inputGeneric.Frequencies));
                    }
                }
                input.Values = outputLevel;
            }
            return input;
        }

        private Complex[][] ComputeFlLevel(
            Complex[][] sourceLevel, Complex[][] sinkLevel, int sourceIdx, int sinkIdx, Complex[][] filterbanResponse)
        {
            // Rotate the "source" filterbank level to match the "sink" frequency
            double rotationAngle = 2 * Math.PI * (sinkIdx - sourceIdx) / settings.FilterbankFftsize;
            var rotation = new Complex(Math.Cos(rotationAngle), Math.Sin(rotationAngle));

            // Calculate the RMS of the source band (the HF part that is corrected)
            double scaling = 0.5 * Math.Sqrt(sourceLevel[sourceIdx].Sum(c => c.Real * c.Real + c.Imaginary * c.Imaginary));

            // Calculate the RMS of the LQ part of the filter shape in the sink band. Use this for de-normalizing,
            // such that the target HQ filterbank has similar gain distribution as LQ target.
            double normalization = 1.0 / Math.Sqrt(filterbanResponse[sinkIdx].Sum(c => c.Real * c.Real + c.Imaginary * c.Imaginary));

            // Update the sink level
            for (int i = 0; i < sinkLevel[sinkIdx].Length; i++)
            {
                sinkLevel[sinkIdx][i] += (settings.FlwFT * scaling * rotation * normalization * filterbanResponse[sinkIdx][i]);
            }
            return sinkLevel;
        }

        public void SetFilterbank(GenericFilterbank value)
        {
            this.filterbank = value;
        }
    }
}
