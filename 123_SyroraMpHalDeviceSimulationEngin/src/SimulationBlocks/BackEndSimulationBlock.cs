using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks
{
    /// <summary>
    ///     Factory for <see cref="BackEndSimulationBlock" />
    /// </summary>
    class BackEndSimulationBlockFactory : SimulationBlockFactoryBase<BackEndSettings>
    {
        #region Public methods

        /// <summary>
        ///     Creates an instance of <see cref="BackEndSimulationBlock" />
        /// </summary>
        /// <param name="settings">The settings to be used</param>
        /// <returns>New instance of <see cref="BackEndSimulationBlock" /></returns>
        public override ISimulationBlock Create(Settings settings)
        {
            return new BackEndSimulationBlock(settings as BackEndSettings);
        }

        #endregion
    }

    /// <summary>
    ///     Class representing back end (output) block in the signal path simulation
    /// </summary>
    class BackEndSimulationBlock : ISimulationBlock
    {
        #region Construction

        /// <summary>
        ///     Constructs an instance of <see cref="BackEndSimulationBlock" />
        /// </summary>
        /// <param name="settings">Settings to be used</param>
        internal BackEndSimulationBlock(BackEndSettings settings)
        {
            this.settings = settings;
        }

        #endregion

        #region Public methods

        /// <summary>
        ///     Simulates the output block of signal path
        /// </summary>
        /// <param name="inputGeneric">The vector valued input signal generic</param>
        /// <param name="probePoints">The list of simulated probe points. Signal generic probes should be appended to this
        ///     list</param>
        /// <returns>
        ///     A <see cref="Signal" /> instance representing the simulated signal. Input signal and output signal
        ///     represents the signal in two different locations of input to output section of the hearing instrument.
        /// </returns>
        public Signal Simulate(Signal inputGeneric, IList<Probe> probePoints)
        {
            // An exact type match is required, so derived signal types are rejected too.
            if (inputGeneric.GetType() != typeof(SingleChannelDoubleVectorSignal))
                throw new ArgumentException("Input type mismatch! The type should be " +
                                            typeof(SingleChannelDoubleVectorSignal).FullName);

            var input = (SingleChannelDoubleVectorSignal)inputGeneric;
            // The input array is modified in place below, so the caller's input signal values
            // change as well.
            var outputValues = input.Values;

            // When the grids match exactly, the stored responses are used directly and
            // interpolation is skipped.
            var sameFrequencies =
                input.Frequencies.SequenceEqual(settings.StandardSpecificationFrequencies);
            // The responses are defined on the standard specification frequencies and are
            // resampled onto the input grid when it differs.
            var filterResponse = sameFrequencies ? settings.OutputChannelInterpolationFilterResponse : MathLibrary.Interpolate(
                input.Frequencies,
                settings.StandardSpecificationFrequencies,
                settings.OutputChannelInterpolationFilterResponse);
            MathLibrary.MultiplyElementsInPlace(outputValues, filterResponse);

            var digitalDcCutResponse = sameFrequencies ? settings.OutputChannelDigitalDCCutResponse : MathLibrary.Interpolate(
                input.Frequencies,
                settings.StandardSpecificationFrequencies,
                settings.OutputChannelDigitalDCCutResponse);
            MathLibrary.MultiplyElementsInPlace(outputValues, digitalDcCutResponse);

            // The gain boost stage is optional and skipped when no response is configured.
            if (settings.OutputChannelGainBoostResponse != null)
            {
                var gainBoostResponse = sameFrequencies ? settings.OutputChannelGainBoostResponse : MathLibrary.Interpolate(
                    input.Frequencies,
                    settings.StandardSpecificationFrequencies,
                    settings.OutputChannelGainBoostResponse);
                MathLibrary.MultiplyElementsInPlace(outputValues, gainBoostResponse);
            }

            var digitalToAnalogConverterSensitivity = sameFrequencies ? settings.DigitalToAnalogConverterSensitivity : MathLibrary.Interpolate(
                input.Frequencies,
                settings.StandardSpecificationFrequencies,
                settings.DigitalToAnalogConverterSensitivity);
            MathLibrary.MultiplyElementsInPlace(outputValues, digitalToAnalogConverterSensitivity);

            if (settings.DAConverterAndOutputDriverOutputNoise != null)
            {
                var converterAndDriverOutputNoiseResponse = sameFrequencies ? settings.DAConverterAndOutputDriverOutputNoise : MathLibrary.Interpolate(
                    input.Frequencies,
                    settings.StandardSpecificationFrequencies,
                    settings.DAConverterAndOutputDriverOutputNoise);
                // The noise is combined by power summation instead of multiplication, so it is
                // applied last, after all the gain stages.
                MathLibrary.PowerSummationInPlace(outputValues, converterAndDriverOutputNoiseResponse);
            }

            // The output shares the same array instance as the input values.
            var output = new SingleChannelDoubleVectorSignal {Values = outputValues};
            output.Frequencies = inputGeneric.Frequencies;
            output.SignalType = inputGeneric.SignalType;
            return output;
        }

        #endregion

        #region Private fields

        private BackEndSettings settings;

        #endregion
    }
}
