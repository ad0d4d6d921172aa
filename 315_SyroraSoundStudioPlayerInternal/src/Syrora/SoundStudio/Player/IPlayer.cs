using System.ComponentModel;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Data.Observables.Audio;

namespace Syrora.SoundStudio.Player
{
    /// <summary>
    /// Plays the current scene over the speakers, single sounds of it, and calibration sounds on one channel.
    /// </summary>
    public interface IPlayer : INotifyPropertyChanged
    {
        ObservableScene CurrentScene { get; }

        ObservableSoundInScene CurrentSound { get; }

        bool CurrentSoundPlaying { get; }

        void ChangeScene(ObservableScene scene);

        void Play();

        void Play(ObservableScene scene);

        void Play(ObservableSoundInScene sound);

        void Pause();

        void Stop();

        void Seek(double time);

        void StopCurrentSound();

        void PlayOnChannel(ObservableSound sound, int channel, ObservableAudioDeviceConfiguration configuration);

        void SwitchAudioDevice(ObservableAudioDeviceConfiguration configuration);

        /// <summary>
        /// The user switched the sound back on: the output fades in instead of jumping to full level.
        /// </summary>
        void NotifyUnMuted();
    }
}
