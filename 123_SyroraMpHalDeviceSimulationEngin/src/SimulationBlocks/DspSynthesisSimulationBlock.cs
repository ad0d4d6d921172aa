/*
 * Simulates the synthesis filterbank, turning a complex (channel, frequency) matrix into one real
 * magnitude per frequency. The factory keeps one filterbank cached under a lock and reuses it
 * while the key (channel count, FFT size, sampling frequency, prototype filter and delay) stays
 * equal; a new key replaces the cache. Simulate copies the rows and applies a √2 scaling. It then
 * weights each channel by its filterbank response divided by the downsampling factor, sums over
 * channels and multiplies the magnitude by DdcMultiplier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks.DspAnalysis;
namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks;

internal class DspSynthesisSimulationBlockFactory : SimulationBlockFactoryBase<DspSynthesisSettings>
{
    private readonly object synthesisFilterbankCacheLock = new();

    /// <summary>
    /// Holds a single entry whose Key is null until the first Create. Alternating between two
    /// settings rebuilds the filterbank each time.
    /// </summary>
    private KeyValuePair<GenericFilterbankCacheKey, GenericFilterbank> synthesisFilterbankCache;

    public override ISimulationBlock Create(Settings settings)
    {
        DspSynthesisSettings synthesisSettings = (DspSynthesisSettings)settings;

        GenericFilterbankCacheKey cacheKey = new(
            synthesisSettings.FilterbankNumchan,
            synthesisSettings.FilterbankFftsize,
            synthesisSettings.SamplingFrequency,
            synthesisSettings.FilterbankPrototypefilterSynthesis,
            synthesisSettings.FilterbankDelaySynthesis);

        // The lock makes the check and replacement one step for concurrent Create calls. Blocks
        // created with an equal key share the same filterbank instance.
        lock (synthesisFilterbankCacheLock)
        {
            if (synthesisFilterbankCache.Key == null || !synthesisFilterbankCache.Key.Equals(cacheKey))
            {
                GenericFilterbank filterbank = new(cacheKey);
                synthesisFilterbankCache = new KeyValuePair<GenericFilterbankCacheKey, GenericFilterbank>(cacheKey, filterbank);
            }

            return new DspSynthesisSimulationBlock(synthesisSettings, synthesisFilterbankCache.Value);
        }
    }
}

internal class DspSynthesisSimulationBlock : ISimulationBlock
{
    private readonly DspSynthesisSettings settings;
    private readonly GenericFilterbank genericFilterbank;

    internal DspSynthesisSimulationBlock(DspSynthesisSettings settings, GenericFilterbank genericFilterbank)
    {
        this.genericFilterbank = genericFilterbank;
        this.settings = settings;
    }

    public Signal Simulate(Signal inputGeneric, IList<Probe> probePoints)
    {
        // This is an exact type match, so a subclass of SingleChannelComplexMatrixSignal is
        // rejected.
        if (inputGeneric.GetType() != typeof(SingleChannelComplexMatrixSignal))
        {
            throw new ArgumentException("Input type mismatch! The type should be " + typeof(SingleChannelComplexMatrixSignal).FullName);
        }

        SingleChannelComplexMatrixSignal input = (SingleChannelComplexMatrixSignal)inputGeneric;
        // Rows are copied so the in-place √2 scaling leaves the input signal unchanged.
        double[] filterBankSynthesis = SynthesisFilterbank(input.Values.Select(row => row.ToArray()).ToArray(), input.Frequencies);

        SingleChannelDoubleVectorSignal output = new()
        {
            Values = filterBankSynthesis,
            Frequencies = inputGeneric.Frequencies,
            SignalType = inputGeneric.SignalType
        };

        return output;
    }

    private double[] SynthesisFilterbank(Complex[][] gainpathLevel, double[] frequencies)
    {
        Complex[][] filterResponses = SynthesisFilterbankResponses(genericFilterbank, frequencies);

        // ddc_multiplier removes the gain of 1 that has been added to the bandpass coefficients
        // in order to prevent extreme high noise levels when switching program.
        double ddcMultiplier = settings.DdcMultiplier;
        double[] synthesisResponse = new double[gainpathLevel[0].Length];

        MathLibrary.MultiplyElementsInPlace(gainpathLevel, Math.Sqrt(2.0), 1);

        // For each frequency i the channels are summed. Values 1 and 0.5 with responses 0.5 and
        // 0.5 give 0.75, which DdcMultiplier 0.5 turns into 0.375.
        for (int i = 0; i < gainpathLevel[0].Length; i++)
        {
            Complex sum = Complex.Zero;
            for (int j = 0; j < gainpathLevel.Length; j++)
            {
                sum += gainpathLevel[j][i] * filterResponses[j][i];
            }

            synthesisResponse[i] = Complex.Abs(sum) * ddcMultiplier;
        }

        return synthesisResponse;
    }

    private Complex[][] SynthesisFilterbankResponses(GenericFilterbank filterbank, double[] frequencies)
    {
        Complex[][] synthesisResponse = filterbank.Response(frequencies);

        double interpolation = settings.FilterbankDownsampling;

        // 1/interpolation compensates for gain of upsampling zero insertion
        MathLibrary.MultiplyElementsInPlace(synthesisResponse, 1.0 / interpolation, 0);

        return synthesisResponse;
    }
}
