/*
 * Keeps the repository's audio settings and their device list in step with the configuration
 * chosen as current. SetAsCurrent writes the configuration into the device list, then marks it
 * current, then notifies subscribers, while Save persists the audio data later.
 */
namespace Syrora.SoundStudio.Logic
{
    using System.Linq;
    using Contracts;
    using Data;
    using Data.Observables;
    using Data.Observables.Audio;
    using Syrora.SoundStudio.Registration;

    [Component(Lifecycle.Singleton, Ownership.Internal)]
    internal sealed class AudioSettingsManager : IAudioSettingsManager
    {
        private readonly IUnifiedDataRepository repository;

        public AudioSettingsManager(IUnifiedDataRepository repository)
        {
            this.repository = repository;
        }

        public event System.EventHandler<EventArgs<ObservableAudioDeviceConfiguration>> ConfigurationChanged;

        public ObservableAudioData AudioData
        {
            get
            {
                return this.repository.AudioData;
            }
        }

        public void Save()
        {
            // Storing is skipped when nothing changed, and the dirty flag is cleared only after a
            // store.
            if (this.AudioData.IsDirty)
            {
                this.repository.StoreAudioData();
                this.AudioData.ResetIsDirty();
            }
        }

        public void SetAsCurrent(ObservableAudioDeviceConfiguration configuration)
        {
            this.SaveConfiguration(configuration);
            this.AudioData.CurrentConfiguration = configuration;
            this.ConfigurationChanged?.Invoke(this, new EventArgs<ObservableAudioDeviceConfiguration>(configuration));
        }

        private void SaveConfiguration(ObservableAudioDeviceConfiguration configuration)
        {
            // A null configuration, or one without a device id, stays out of the list, yet
            // SetAsCurrent still makes it current and raises the event.
            if (configuration?.AudioDeviceId == null)
            {
                return;
            }

            var existing = this.AudioData.Devices.FirstOrDefault(dev => dev.AudioDeviceId == configuration.AudioDeviceId);
            // Replacing the entry with the same device id keeps one configuration per id, and when
            // the configuration is already that entry, nothing changes.
            if (existing != configuration)
            {
                if (existing != null)
                {
                    this.AudioData.Devices.Remove(existing);
                }

                this.AudioData.Devices.Add(configuration);
            }
        }
    }
}
