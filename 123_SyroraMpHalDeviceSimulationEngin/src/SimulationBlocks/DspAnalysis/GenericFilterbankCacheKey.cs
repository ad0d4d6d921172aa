/*
 * Identifies a filterbank configuration by value, so that keys built from equal settings compare
 * equal and hash alike. Equality compares the channel count, FFT size, sampling frequency, delay
 * and the prototype filter taps element by element, and a null tap array counts as an empty one.
 * The hash combines the scalars with only the tap count, which keeps it consistent with that
 * equality.
 */
using System;
using System.Linq;

namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks.DspAnalysis
{
    /// <summary>
    /// The construction parameters of a <see cref="GenericFilterbank"/>. Two keys are equal when
    /// every parameter, the prototype filter taps included, is equal.
    /// </summary>
    internal sealed class GenericFilterbankCacheKey : IEquatable<GenericFilterbankCacheKey>
    {
        public GenericFilterbankCacheKey(int filterbankNumchan, int filterbankFftsize, double samplingFrequency, double[] filterbankPrototypefilter, double filterbankDelay)
        {
            FilterbankNumchan = filterbankNumchan;
            FilterbankFftsize = filterbankFftsize;
            SamplingFrequency = samplingFrequency;
            FilterbankPrototypefilter = filterbankPrototypefilter;
            FilterbankDelay = filterbankDelay;
        }

        public int FilterbankNumchan { get; }

        public int FilterbankFftsize { get; }

        public double SamplingFrequency { get; }

        /// <summary>
        /// The array is stored as given and not copied, so changing its taps after the key is
        /// stored changes the key's equality.
        /// </summary>
        public double[] FilterbankPrototypefilter { get; }

        public double FilterbankDelay { get; }

        public bool Equals(GenericFilterbankCacheKey other)
        {
            return other != null
                   && FilterbankNumchan == other.FilterbankNumchan
                   && FilterbankFftsize == other.FilterbankFftsize
                   && SamplingFrequency.Equals(other.SamplingFrequency)
                   && FilterbankDelay.Equals(other.FilterbankDelay)
                   && (FilterbankPrototypefilter ?? Array.Empty<double>()).SequenceEqual(other.FilterbankPrototypefilter ?? Array.Empty<double>());
        }

        public override bool Equals(object obj) => Equals(obj as GenericFilterbankCacheKey);

        public override int GetHashCode() => HashCode.Combine(FilterbankNumchan, FilterbankFftsize, SamplingFrequency, FilterbankDelay, FilterbankPrototypefilter?.Length ?? 0);
    }
}
