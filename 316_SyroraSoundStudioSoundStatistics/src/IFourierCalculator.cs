/*
 * Declares a calculator that is set up once through Initialize with samples per bin and sample
 * rate, and then queried for frequency amplitudes one bin at a time.
 */
namespace Syrora.SoundStudio.SoundStatistics
{
    public interface IFourierCalculator
    {
        int FrequencyBinCount { get; }

        float[] GetFrequencyAmplitudeForBin(int binNumber, float[] buffer);

        void Initialize(int samplesPerBin, int sampleRate);
    }
}
