/*
 * Describes one output endpoint and turns it into a default audio configuration for its channel
 * count, tagged with its id and name, when the device is usable.
 */
using Syrora.SoundStudio.Data.Observables.Audio;

namespace Syrora.SoundStudio.Player.Internal
{
    sealed class AudioDevice : IAudioDevice
    {
        public string DeviceName { get; set; }

        public string DeviceId { get; set; }

        public int NumberOfChannels { get; set; }

        public bool IsActive { get; set; }

        public object InternalId { get; set; }

        public ObservableAudioDeviceConfiguration CreateConfiguration()
        {
            // Inactive devices yield null. So do unknown counts, such as the -1 reported when
            // channels cannot be read.
            if (!IsActive || NumberOfChannels <= 0)
            {
                return null;
            }

            var config = DefaultAudioSetups.DefaultSetupFor(NumberOfChannels);
            config.AudioDeviceId = DeviceId;
            config.AudioDeviceTitle = DeviceName;
            return config;
        }
    }
}
