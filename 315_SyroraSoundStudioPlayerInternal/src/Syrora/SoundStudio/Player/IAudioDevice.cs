using Syrora.SoundStudio.Data.Observables.Audio;

namespace Syrora.SoundStudio.Player
{
    /// <summary>
    /// An audio output device.
    /// </summary>
    public interface IAudioDevice
    {
        string DeviceName { get; }

        string DeviceId { get; }

        int NumberOfChannels { get; }

        bool IsActive { get; }

        /// <summary>
        /// The device's identity for the audio engine (a device path or index).
        /// </summary>
        object InternalId { get; }

        /// <summary>
        /// The default speaker setup for the device's channels, or null for an inactive device.
        /// </summary>
        ObservableAudioDeviceConfiguration CreateConfiguration();
    }
}
