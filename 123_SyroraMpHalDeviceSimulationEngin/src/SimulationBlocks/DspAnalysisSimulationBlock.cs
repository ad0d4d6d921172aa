using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

using Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks.DspAnalysis;

namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks
{
    /// <summary>
    ///     Factory for <see cref="DspAnalysisSimulationBlock" />
    /// </summary>
    class DspAnalysisSimulationBlockFactory : SimulationBlockFactoryBase<DspAnalysisSettings>
    {
        #region Public methods

        /// <summary>
        ///     Creates an instance of <see cref="DspAnalysisSimulationBlock" />
        /// </summary>
        /// <param name="settings">The settings to be used</param>
        /// <returns>New instance of <see cref="DspAnalysisSimulationBlock" /></returns>
        public override ISimulationBlock Create(Settings settings)
        {
            var dspAnalysisSettings = (DspAnalysisSettings)settings;
            // The filterbank is cached by its full construction parameters, so only a change in
            // one of these values rebuilds it.
            var key = new GenericFilterbankCacheKey(
                dspAnalysisSettings.FilterbankNumchan,
                dspAnalysisSettings.FilterbankFftsize,
                dspAnalysisSettings.SamplingFrequency,
                dspAnalysisSettings.FilterbankPrototypefilterAnalysis,
                dspAnalysisSettings.FilterbankDelayAnalysis);

            lock (analysisFilterbankCacheLock)
            {
                // Only one entry is kept; alternating between two configurations rebuilds the
                // filterbank on every call.
                if (analysisFilterbankCache.Key == null || !analysisFilterbankCache.Key.Equals(key))
                {
                    var value = new GenericFilterbank(key);

                    analysisFilterbankCache = new KeyValuePair<GenericFilterbankCacheKey, GenericFilterbank>(key, value);
                }

                // Blocks created under the same key share one filterbank instance.
                return new DspAnalysisSimulationBlock(analysisFilterbankCache.Value);
            }
        }

        #endregion

        #region Private fields
        private readonly object analysisFilterbankCacheLock = new object();

        private KeyValuePair<GenericFilterbankCacheKey, GenericFilterbank> analysisFilterbankCache;

        #endregion
    }

    /// <summary>
    ///     Class representing analysis path in the signal path simulation
    /// </summary>
    class DspAnalysisSimulationBlock : ISimulationBlock
    {
        private readonly FilterbankAnalysis filterbankAnalysis;

        private readonly GenericFilterbank reusableGenericFilterbank;

        #region Construction

        /// <summary>
        ///     Constructs an instance of <see cref="DspAnalysisSimulationBlock" />
        /// </summary>
        /// <param name="genericFilterbank">A bank of filters that can be reused for different signals</param>
        internal DspAnalysisSimulationBlock(GenericFilterbank genericFilterbank)
        {
            reusableGenericFilterbank = genericFilterbank;
            filterbankAnalysis = new FilterbankAnalysis(genericFilterbank);
        }

        #endregion

        #region Public methods

        /// <summary>
        ///     Simulates the analysis path
        /// </summary>
        /// <param name="inputGeneric">The vector valued input signal generic</param>
        /// <param name="probePoints">The list of simulated probe points. Signal generic probes should be appended to this list</param>
        /// <returns>
        ///     A <see cref="Signal" /> instance representing the simulated signal. Input signal and output signal
        ///     represents the signal in two different locations of input to output section of the hearing instrument.
        /// </returns>
        public Signal Simulate(Signal inputGeneric, IList<Probe> probePoints)
        {
            Complex[][] input = null;
            if (inputGeneric is DualChannelComplexVectorSignal inputCorresponding)
                input = inputCorresponding.ConvertToChannelArray();

            // When the input is neither supported type this yields an array holding null, which
            // the check below rejects.
            var inputChannels = input ?? new[] { (inputGeneric as SingleChannelComplexVectorSignal)?.Values };

            if (inputChannels.FirstOrDefault() == null)
                throw new ArgumentException("Input type mismatch! The type should be either " +
                    typeof(DualChannelComplexVectorSignal).FullName + " or " + typeof(SingleChannelComplexVectorSignal));

            var outputValues = Simulate(inputGeneric.Frequencies, inputChannels);

            // The channel count decides the output type: one channel gives a single-channel
            // matrix, two give front and rear.
            if (inputChannels.Length == 1)
                return new SingleChannelComplexMatrixSignal
                {
                    Values = outputValues[0],
                    Frequencies = inputGeneric.Frequencies,
                    SignalType = inputGeneric.SignalType
                };
            if (inputChannels.Length == 2)
            {
                var output = new DualChannelComplexMatrixSignal();
                output.Front = outputValues[0];
                output.Rear = outputValues[1];
                output.Frequencies = inputGeneric.Frequencies;
                output.SignalType = inputGeneric.SignalType;

                return output;
            }

            // This is reachable only if more than two channels are passed in.
            throw new ArgumentException("the input signal has to contain at least 1 channel");
        }

        public Complex[][][] Simulate(double[] frequencies, Complex[][] inputArray)
        {
            var outputArray = new Complex[inputArray.Length][][];
            for (var i = 0; i < outputArray.Length; i++)
            {
                // Every channel goes through the same analysis object in order.
                outputArray[i] = filterbankAnalysis.Simulate(inputArray[i], frequencies);
            }

            return outputArray;
        }

        /// <summary>
        /// Get reusable generic filterbank
        /// </summary>
        public GenericFilterbank GetFilterBank()
        {
            return reusableGenericFilterbank;
        }
        #endregion
    }
}
