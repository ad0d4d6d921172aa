/*
 * Configuration the engine queries: the safety limit and minimum threshold, availability and
 * frequency lists per instrument configuration, standard frequencies, and a typed ambient-noise
 * maximum.
 */
namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine.Configuration
{
    public interface IInSituAudiometryConfiguration
    {
        double SoundLevelSafetyLimit { get; }
        double MinThreshold { get; }

        double[] GetAvailableFrequencies(HipcConfiguration hipcConfiguration);

        bool IsInSituAvailable(HipcConfiguration hipcConfiguration);

        T GetAudiometryMaxAmbientNoise<T>(HipcConfiguration instrument);

        double[] GetStandardFrequencies();
    }
}
