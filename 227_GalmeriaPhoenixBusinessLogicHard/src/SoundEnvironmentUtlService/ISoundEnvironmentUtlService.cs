/*
 * Defines the operation and event path strings for Fpa measurements, the output keys of the
 * measurement-changed event and the noise level values it can report. It also declares a per-side
 * interface to start, stop and unsubscribe from these measurements.
 */
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.SoundEnvironmentUtlService;

public static class SoundEnvironmentUtlServiceConstants
{
    public const string StartFpaMeasurementOperationPath = "sound_environment.start_fpa_measurement";
    public const string StopFpaMeasurementOperationPath = "sound_environment.stop_fpa_measurement";
    public const string FpaMeasurementChangedEventPath = "sound_environment.fpa_measurement_changed";
        
    /// <summary>
    /// Tag string used to look up the callbacks registration for this service.
    /// </summary>
    public const string SoundEnvironmentUtlServiceCallbacksDITag = "SoundEnvironmentUtlServiceCallbacks";

    internal static class FpaMeasurementChangedEventOutput
    {
        public const string NoiseLevel = "noise_level";
        public const string TimeLeftInSeconds = "time_left_in_seconds";

        /// <summary>
        /// Only two noise level strings are defined, so any other received value has no matching
        /// constant.
        /// </summary>
        internal static class NoiseLevelValues
        {
            public const string Acceptable = "NOISE_ACCEPTABLE";
            public const string TooHigh = "NOISE_TOO_HIGH";
        }
    }
}

internal interface ISoundEnvironmentUtlService
{
    Task StartFpaMeasurementAsync(MediumConnectionSession mediumConnectionSession, StrictSide side);
    Task StopFpaMeasurementAsync(MediumConnectionSession mediumConnectionSession, StrictSide side);
    /// <summary>
    /// Kept separate from StopFpaMeasurementAsync, so stopping a measurement and dropping its event
    /// subscription are distinct calls.
    /// </summary>
    Task UnsubscribeFromFpaEvents(MediumConnectionSession mediumConnectionSession, StrictSide side);
}
