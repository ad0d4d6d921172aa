/*
 * Applies the front and rear microphone location effects to a single-channel real spectrum,
 * producing a two-channel complex signal. The effect data are defined on a standard frequency grid
 * and are resampled onto the input grid when the two grids differ. Each channel is then the
 * elementwise product of its effect data and the input values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks
{

    internal class InputAcousticsTransformationSimulationBlock : ISimulationBlock
    {
        private readonly InputAcousticsTransformationSettings settings;

        internal InputAcousticsTransformationSimulationBlock(InputAcousticsTransformationSettings settings)
        {
            this.settings = settings;
        }

        public Signal Simulate(Signal inputGeneric, IList<Probe> probePoints)
        {
            var input = inputGeneric as SingleChannelDoubleVectorSignal;
            if (input == null)
            {
                throw new ArgumentException("Input type mismatch! The type should be " + typeof(SingleChannelDoubleVectorSignal).FullName);
            }

            var stateResponseDataFront = settings.MicrophoneLocationEffectFront;
            var stateResponseDataRear = settings.MicrophoneLocationEffectRear;
            // Index 0 is front and index 1 is rear, and the result is built back in that order.
            var stateResponseData = new[] { stateResponseDataFront, stateResponseDataRear };

            // Use measured frequency mesh and not the standard one if the data is different.
            if (!settings.StandardSpecificationFrequencies.SequenceEqual(input.Frequencies))
            {
                for (int i = 0; i < stateResponseData.Length; i++)
                {
                    // Resamples the data onto the input frequencies. Only this local array's slots
                    // are replaced, so the settings keep their standard-grid data.
                    stateResponseData[i] = MathLibrary.Interpolate(input.Frequencies, settings.StandardSpecificationFrequencies, stateResponseData[i]);
                }
            }

            // Front and rear.
            var acoustics = new System.Numerics.Complex[stateResponseData.Length][];
            for (int arrayIndex = 0; arrayIndex < stateResponseData.Length; arrayIndex++)
            {
                acoustics[arrayIndex] = MathLibrary.MultiplyElements(stateResponseData[arrayIndex], input.Values);
            }

            // Frequencies and signal type are passed through unchanged from the input.
            return new DualChannelComplexVectorSignal
            {
                Front = acoustics[0],
                Rear = acoustics[1],
                Frequencies = inputGeneric.Frequencies,
                SignalType = inputGeneric.SignalType
            };
        }
    }
}
