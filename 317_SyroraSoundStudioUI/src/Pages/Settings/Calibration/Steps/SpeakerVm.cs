/*
 * Per-speaker view model that plays a calibration sound or a jingle on one output channel through
 * the player remote control. Both sounds are looked up in the sound repository and cached in
 * static fields shared by all instances. The constructor throws if either sound is not found.
 * Setting IsPlaying or IsPlayingJingle to true starts playback on ChannelNumber, and setting it
 * back to false stops it.
 */
using System;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Logic.Contracts;
using ReactiveUI;
using Audio = Syrora.SoundStudio.Data.Observables.Audio;

namespace Syrora.SoundStudio.UI.Pages.Settings.Calibration.Steps
{
    public class SpeakerVm : ReactiveObject
    {
        private readonly IPlayerRemoteControl player;
        private bool isPlaying;
        private bool isPlayingJingle;

        /// <summary>
        /// When false, clearing IsPlaying leaves the sound running. IsPlayingJingle ignores this
        /// setting.
        /// </summary>
        public bool StopSoundWhenStopPlaying { get; set; } = true;

        /// <summary>
        /// Static cache: the first sound found is reused by every later instance.
        /// </summary>
        protected static ObservableSound CalibrationSound;
        protected static ObservableSound CalibrationJingle;
        protected SpeakerVm(IPlayerRemoteControl player, IUnifiedDataRepository unifiedDataRepository, int channelNumber, int displayNumber)
        {
            this.player = player;
            DisplayNumber = displayNumber;
            ChannelNumber = channelNumber;
            // The repository is queried only while the field is null. If a lookup fails, the field
            // stays null and the next construction tries again.
            CalibrationSound = CalibrationSound ?? unifiedDataRepository.Sounds.Get(Audio.ObservableAudioData.CalibrationSoundId);
            if (CalibrationSound == null)
            {
                throw new Exception($"Calibration sound with Id {Audio.ObservableAudioData.CalibrationSoundId} not found");
            }
            CalibrationJingle = CalibrationJingle ?? unifiedDataRepository.Sounds.Get(Audio.ObservableAudioData.CalibrationJingleId);
            if (CalibrationJingle == null)
            {
                throw new Exception($"Calibration jingle with Id {Audio.ObservableAudioData.CalibrationJingleId} not found");
            }
        }

        public int DisplayNumber { get; }

        public int ChannelNumber { get; }

        public bool IsPlaying
        {
            get { return isPlaying; }
            set
            {
                // Setting the current value again neither restarts nor stops playback, and raises
                // no change.
                if (isPlaying != value)
                {
                    isPlaying = value;
                    if (isPlaying)
                    {
                        player.PlayOnChannel(CalibrationSound, ChannelNumber);
                    }
                    else
                    {
                        // The stop only happens when StopSoundWhenStopPlaying is set.
                        if (StopSoundWhenStopPlaying)
                        {
                            player.StopSound();
                        }
                    }
                    this.RaisePropertyChanged();
                }
            }
        }

        public bool IsPlayingJingle
        {
            get { return isPlayingJingle; }
            set
            {
                if (isPlayingJingle != value)
                {
                    isPlayingJingle = value;
                    if (isPlayingJingle)
                    {
                        player.PlayOnChannel(CalibrationJingle, ChannelNumber);
                    }
                    else
                    {
                        // The jingle is always stopped when this flag is cleared.
                        player.StopSound();
                    }
                    this.RaisePropertyChanged();
                }
            }
        }
    }
}
