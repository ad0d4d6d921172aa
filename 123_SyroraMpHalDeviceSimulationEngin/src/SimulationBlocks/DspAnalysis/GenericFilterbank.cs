/*
 * Builds complex subband filters by modulating a real prototype filter to each channel's position,
 * then evaluates their frequency responses at requested frequencies. The filter coefficients are
 * computed once in the constructor and only read afterwards. A single-frequency request is
 * evaluated directly. A multi-frequency request computes the channels in parallel under a lock and
 * remembers the last frequency array with its result. Each caller gets a deep copy, so changing a
 * returned array cannot alter the cache.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;

namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks.DspAnalysis
{
    internal class GenericFilterbank
    {
        private readonly double fs;
        private readonly int numberOfFilterbankChannels;
        private readonly Complex[][] hFilterbankResponse;

        private readonly object filterbankResponseCacheLock = new object();
        /// <summary>
        /// Holds only the most recent multi-frequency request and its responses; its Key stays null
        /// until the first such request, and it is read and written only inside
        /// filterbankResponseCacheLock.
        /// </summary>
        private KeyValuePair<double[], Complex[][]> filterbankResponseCache;

        public GenericFilterbank(GenericFilterbankCacheKey key)
        {
            numberOfFilterbankChannels = key.FilterbankNumchan;
            fs = key.SamplingFrequency;
            hFilterbankResponse = SubbandFilters(key.FilterbankPrototypefilter, key.FilterbankDelay, key.FilterbankFftsize,
                numberOfFilterbankChannels);
        }

        public Complex[][] Response(double[] frequencies)
        {
            var filterbankResponses = new Complex[numberOfFilterbankChannels][];
            if (frequencies.Length == 1)
            {
                for (var i = 0; i < numberOfFilterbankChannels; i++)
                {
                    filterbankResponses[i] = FreqAnalysis(hFilterbankResponse[i], frequencies, fs, frequencies.Length);
                }
            }
            else
            {
                lock (filterbankResponseCacheLock)
                {
                    // The frequencies are compared by contents, so a different array holding the
                    // same values also hits the cache.
                    if (filterbankResponseCache.Key != null && filterbankResponseCache.Key.SequenceEqual(frequencies))
                    {
                        return MathLibrary.DeepCopy(filterbankResponseCache.Value);
                    }

                    var rangePartitioner = Partitioner.Create(0, numberOfFilterbankChannels);
                    // Each range covers distinct channel indices and each iteration writes only
                    // its own slot of filterbankResponses, so the tasks do not share output
                    // elements.
                    Parallel.ForEach(rangePartitioner, range =>
                    {
                        for (var i = range.Item1; i < range.Item2; i++)
                        {
                            filterbankResponses[i] = FreqAnalysis(hFilterbankResponse[i], frequencies, fs, frequencies.Length);
                        }
                    });
                    // The array stored here is the same one deep-copied below, so callers never
                    // get a reference to the cached value.
                    filterbankResponseCache = new KeyValuePair<double[], Complex[][]>(frequencies, filterbankResponses);
                }
            }
            return MathLibrary.DeepCopy(filterbankResponses);
        }


        /// <summary>
        /// For channel k, each prototype coefficient n is multiplied by exp(j·2πk/fftSize·(n −
        /// delay)), shifting the prototype response by 2πk/fftSize radians per sample with zero
        /// phase at n = delay; for example fftSize 64 and channel 2 give a shift of π/16.
        /// </summary>
        private static Complex[][] SubbandFilters(double[] prototypeFilter, double delay, int fftSize, int numberOfFilterbankChannels)
        {
            var length = prototypeFilter.Length;
            var subbandFilters = new Complex[numberOfFilterbankChannels][];
            var temp = 2.0 * Math.PI / (double)fftSize;
            for (int channel = 0; channel < numberOfFilterbankChannels; channel++)
            {
                var subbandFilter = new Complex[length];
                double shift = temp * channel;
                for (int arrayIndex = 0; arrayIndex < length; arrayIndex++)
                {
                    double angle = shift * (arrayIndex - delay);
                    var complexValue = new Complex(Math.Cos(angle), Math.Sin(angle));
                    subbandFilter[arrayIndex] = complexValue * prototypeFilter[arrayIndex];
                }

                subbandFilters[channel] = subbandFilter;
            }

            return subbandFilters;
        }

        /// <summary>
        /// Evaluates Polyval on the coefficients at z = e^{jω}, with ω = 2π·f/fs, and multiplies
        /// the result by e^{−jω(N−1)}, where N is the coefficient count; for highest-power-first
        /// evaluation this equals the sum of b[n]·e^{−jωn}. For example, f = fs/4 gives ω = π/2.
        /// </summary>
        private static Complex[] FreqAnalysis(Complex[] b, double[] f, double fs, int fLength)
        {
            var h = new Complex[fLength];
            for (var freqIndex = 0; freqIndex < fLength; freqIndex++)
            {
                Complex Fth;
                double temp = 2d * Math.PI * f[freqIndex] / fs;
                var complex = new Complex(Math.Cos(temp), Math.Sin(temp));
                Fth = MathLibrary.Polyval(b, complex);

                double tempIndex = temp * (b.Length - 1);

                h[freqIndex] = Fth * new Complex(Math.Cos(tempIndex), -Math.Sin(tempIndex));
            }

            return h;
        }

    }
}
