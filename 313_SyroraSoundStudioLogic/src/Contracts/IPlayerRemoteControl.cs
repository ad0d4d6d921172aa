/*
 * Contract for controlling scene and sound playback remotely: load, play, pause, stop and seek the
 * current scene, play or stop a single sound, play a sound on a given channel, and report state
 * changes through property-change notifications.
 */
using System.ComponentModel;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Data.Observables.Audio;

namespace Syrora.SoundStudio.Logic.Contracts
{
    public interface IPlayerRemoteControl : INotifyPropertyChanged
    {
        ObservableScene CurrentScene { get; }
        ObservableSoundInScene CurrentSound { get; }
        bool CurrentSoundPlaying { get; }
        /// <summary>
        /// informGenie defaults to true when callers omit it, and the other scene commands use the
        /// same default.
        /// </summary>
        void LoadScene(ObservableScene scene, bool informGenie = true);
        void PlayScene(bool informGenie = true);
        void PlayScene(ObservableScene scene, bool informGenie = true);
        void PauseScene(bool informGenie = true);
        void StopScene(bool informGenie = true);
        void SeekScene(double time);
        void PlaySound(ObservableSoundInScene sound);
        void StopSound();
        void PlayOnChannel(ObservableSound sound, int channel, ObservableAudioDeviceConfiguration configuration = null);
        void NotifyUnMuted();
    }
}
