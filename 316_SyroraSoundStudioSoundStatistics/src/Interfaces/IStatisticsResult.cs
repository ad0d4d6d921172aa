/*
 * Exposes a result's bin count, plus streams that pair each bin index with its time amplitude or
 * its array of frequency amplitudes.
 */
namespace Syrora.SoundStudio.SoundStatistics.Interfaces
{
    using System;

    public interface IStatisticsResult
    {
        int Length { get; }

        IObservable<Tuple<int, float>> TimeAmplitudeSequence { get; }

        IObservable<Tuple<int, float[]>> FrequencyAmplitudeSequnece { get; }
    }
}
