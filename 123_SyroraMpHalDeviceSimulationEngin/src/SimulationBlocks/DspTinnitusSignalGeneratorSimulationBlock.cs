/*
 * Generates the tinnitus noise spectrum from an empty input: one real magnitude per requested
 * frequency. The magnitude comes from the width of the band around that frequency on a log scale
 * and is scaled by the volume bias. Bandwidths places band edges halfway between neighbouring
 * frequencies in log10 and extrapolates one extra edge at each end.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks;

internal class DspTinnitusSignalGeneratorSimulationBlockFactory : SimulationBlockFactoryBase<DspTinnitusSignalGeneratorSettings>
{
    public override ISimulationBlock Create(Settings settings)
    {
        return new DspTinnitusSignalGeneratorSimulationBlock(settings as DspTinnitusSignalGeneratorSettings);
    }
}

internal class DspTinnitusSignalGeneratorSimulationBlock : ISimulationBlock
{
    private readonly DspTinnitusSignalGeneratorSettings settings;

    internal DspTinnitusSignalGeneratorSimulationBlock(DspTinnitusSignalGeneratorSettings settings)
    {
        this.settings = settings;
    }

    public Signal Simulate(Signal inputGeneric, IList<Probe> probePoints)
    {
        // Only an EmptySignal is accepted. Its frequencies and signal type carry over to the
        // output.
        if (inputGeneric.GetType() != typeof(EmptySignal))
        {
            throw new ArgumentException("Input type mismatch! The type should be " + typeof(EmptySignal).FullName);
        }

        SingleChannelComplexVectorSignal output = new()
        {
            Frequencies = inputGeneric.Frequencies,
            SignalType = inputGeneric.SignalType,
            Values = GetTinnitusSignalGeneratorLevels(inputGeneric.Frequencies)
        };

        return output;
    }

    private Complex[] GetTinnitusSignalGeneratorLevels(double[] frequencies)
    {
        // Converts the volume bias from dB to linear amplitude; a bias of 6 gives about 1.995.
        double tinnitusVolumeBias = Math.Pow(10.0, settings.TinnitusVolumeBias / 20.0);
        Complex[] noise = new Complex[frequencies.Length];

        double[] bandwidths = Bandwidths(frequencies);

        double scalingFactor = 2.0 / (3.0 * settings.SamplingFrequency); // Nq_over_omh
        for (int i = 0; i < noise.Length; i++)
        {
            // The magnitude is sqrt(2·bandwidth / (3·fs)) times the bias, stored as a purely real
            // complex value.
            double magnitude = Math.Sqrt(scalingFactor * bandwidths[i]) // Gn
                * tinnitusVolumeBias; // (1/db2g(-VADJ) // (1./db2g(-gc.VADJ));

            // Var G[i] - Eq. 14
            noise[i] = magnitude;
        }

        return noise;
    }

    // Returns difference between half integer frequency levels
    // Returns the bandwidths between input frequencies
    private static double[] Bandwidths(double[] frequencies)
    {
        // At least two frequencies are needed to extrapolate the outer edges. Non-positive
        // frequencies would make Log10 return NaN or negative infinity.
        if (frequencies.Length < 2)
        {
            throw new ArgumentException("Number of input frequencies has to atleast two for tinnitus signal generator simulation. Else band widths can't be estimated");
        }

        double[] frequenciesPadded = new double[frequencies.Length + 2];
        for (int i = 0; i < frequencies.Length; i++)
        {
            frequenciesPadded[i + 1] = Math.Log10(frequencies[i]);
        }

        // The ends are extrapolated linearly in log10. Logs 2, 3, 4 (100, 1000, 10000 Hz) become
        // 1, 2, 3, 4, 5.
        frequenciesPadded[0] = (2 * frequenciesPadded[1]) - frequenciesPadded[2];
        frequenciesPadded[frequenciesPadded.Length - 1] = (2 * frequenciesPadded[frequenciesPadded.Length - 2]) - frequenciesPadded[frequenciesPadded.Length - 3];

        // halfSteps and halfStepsFreq alias frequenciesPadded. Overwriting in place works because
        // step i reads entries i and i+1 before entry i+1 is written, and the last entry is left
        // as it was.
        double[] halfSteps = frequenciesPadded;
        for (int i = 0; i < halfSteps.Length - 1; i++)
        {
            halfSteps[i] = (frequenciesPadded[i] + frequenciesPadded[i + 1]) * 0.5;
        }

        double[] halfStepsFreq = halfSteps;
        for (int i = 0; i < halfSteps.Length - 1; i++)
        {
            halfStepsFreq[i] = Math.Pow(10, halfSteps[i]); // interpolated_halfsteps__Freq
        }

        double[] bands = new double[frequencies.Length];
        for (int i = 0; i < bands.Length; i++)
        {
            // Band i spans the edges on either side of frequency i. In the example, edges 31.6,
            // 316.2, 3162.3 and 31622.8 Hz give widths of about 284.6, 2846.1 and 28460.5 Hz.
            bands[i] = halfStepsFreq[i + 1] - halfStepsFreq[i];
        }

        return bands;
    }
}
