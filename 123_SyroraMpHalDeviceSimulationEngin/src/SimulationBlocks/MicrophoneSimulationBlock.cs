/*
 * Applies per-channel microphone normalization and sensitivity to a one- or two-channel complex
 * spectrum and keeps the channel count. Dual-channel input is handled as front and rear; a single
 * channel uses the front data. Sensitivity data are resampled onto the input grid when the grids
 * differ, while normalization data are used as stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks
{

    internal class MicrophoneSimulationBlock : ISimulationBlock
    {
        private readonly MicrophoneSettings settings;

        internal MicrophoneSimulationBlock(MicrophoneSettings settings)
        {
            this.settings = settings;
        }

        public Signal Simulate(Signal inputGeneric, IList<Probe> probePoints)
        {
            // A dual-channel input becomes a channel array. Otherwise a single-channel input is
            // wrapped as a one-element array. Any other type gives a one-element array holding
            // null, which the check below rejects.
            Complex[][] input = (inputGeneric as DualChannelComplexVectorSignal)?.ConvertToChannelArray()
                                     ?? new[] { (inputGeneric as SingleChannelComplexVectorSignal)?.Values };
            if (input == null || input[0] == null)
            {
                throw new ArgumentException(
                    "Input type mismatch! The type should be either " + typeof(DualChannelComplexVectorSignal).FullName
                    + " or " + (typeof(SingleChannelComplexVectorSignal)));
            }

            // Index 0 holds front data and index 1 rear data; a single-channel input uses only
            // index 0.
            var sensitivityData = new[] { settings.MicrophoneSensitivityFront, settings.MicrophoneSensitivityRear };
            var gainsData = new[] { settings.MicrophoneNormalizationFront, settings.MicrophoneNormalizationRear };

            // Use measured frequency mesh and not the standard one if the data is different.
            if (!settings.StandardSpecificationFrequencies.SequenceEqual(inputGeneric.Frequencies))
            {
                for (var i = 0; i < sensitivityData.Length; i++)
                {
                    sensitivityData[i] = MathLibrary.Interpolate(inputGeneric.Frequencies, settings.StandardSpecificationFrequencies, sensitivityData[i]);
                }
            }

            // Front and rear.
            for (var channelIndex = 0; channelIndex < input.Length; channelIndex++)
            {
                MathLibrary.MultiplyElementsInPlace(input[channelIndex], gainsData[channelIndex]);
                MathLibrary.MultiplyElementsInPlace(input[channelIndex], sensitivityData[channelIndex]);
            }

            // The output type follows the channel count, so a one-channel input comes back as a
            // single-channel signal.
            if (input.Length == 1)
            {
                return new SingleChannelComplexVectorSignal
                {
                    Values = input[0],
                    Frequencies = inputGeneric.Frequencies,
                    SignalType = inputGeneric.SignalType
                };
            }

            if (input.Length == 2)
            {
                return new DualChannelComplexVectorSignal
                {
                    Front = input[0],
                    Rear = input[1],
                    Frequencies = inputGeneric.Frequencies,
                    SignalType = inputGeneric.SignalType
                };
            }

            throw new InvalidOperationException("the input signal has to contain at least 1 channel");
        }
    }
}
