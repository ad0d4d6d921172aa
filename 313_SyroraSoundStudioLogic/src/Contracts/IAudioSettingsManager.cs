/*
 * Contract for holding audio device data, saving it, choosing the current configuration and
 * raising an event when the configuration changes.
 */
using System;
using Syrora.SoundStudio.Data.Observables.Audio;

namespace Syrora.SoundStudio.Logic.Contracts
{
    public interface IAudioSettingsManager
    {
        event EventHandler<EventArgs<ObservableAudioDeviceConfiguration>> ConfigurationChanged;
        ObservableAudioData AudioData { get; } 
        void Save();
        void SetAsCurrent(ObservableAudioDeviceConfiguration configuration);
    }
}
