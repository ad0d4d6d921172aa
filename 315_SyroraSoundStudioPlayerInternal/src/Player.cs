/*
 * Builds an XAudio2 output chain for the current or default device, plays one scene and at most
 * one extra sound through it, and rebuilds everything when the device changes. BuildEngine creates
 * the engine, the mastering voice and two submixes, and picks a speaker configuration.
 * CreateActiveScene and the sound factories then receive those voices, the channel count, the
 * weight calculator and the shared volume subject. Every public operation that touches this state
 * runs under one lock. On a device switch and on Dispose, teardown goes from playing objects to
 * the engine: single sound, active scene, then voices and XAudio2.
 */
namespace Syrora.SoundStudio.Player.Internal
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Reactive.Subjects;
    using CSCore.XAudio2;
    using ReactiveUI;
    using Syrora.SoundStudio.Data;
    using Syrora.SoundStudio.Data.Observables;
    using Syrora.SoundStudio.Data.Observables.Audio;
    using Syrora.SoundStudio.Data.PlayerInterfaces;
    using Syrora.SoundStudio.Logging;
    using Syrora.SoundStudio.Registration;

    /// <summary>
    /// The audio engine of the program: one voice graph per output device (source voices, a reverb submix and a
    /// speaker submix into the device), the scene being played, and one single sound played on its own.
    /// </summary>
    [Component(Lifecycle.Singleton)]
    internal sealed class Player : ReactiveObject, IPlayer, IDisposable
    {
        private static readonly Logger<Player> Log = new NLogLogger<Player>();
        /// <summary>
        /// Serializes every public operation, including those reached from device-change and
        /// playback-finished events. C# locks are reentrant, so methods that call StopCurrentSound
        /// while already holding it do not deadlock.
        /// </summary>
        private readonly object gate = new object();
        private readonly IAudioDeviceService deviceService;
        /// <summary>
        /// Invoked at each use rather than once, so BuildEngine and CreateActiveScene read whatever
        /// the repository holds at that moment.
        /// </summary>
        private readonly Func<IUnifiedDataRepository> repository;
        private readonly ActiveScene.Factory activeSceneFactory;
        private readonly ActiveSound.Factory activeSoundFactory;
        private readonly DirectPlaybackSound.Factory directSoundFactory;
        /// <summary>
        /// The single level source shared by every scene and sound created here. It starts at 1.0
        /// and afterwards takes each value the unmute smoother emits.
        /// </summary>
        private readonly BehaviorSubject<double> volumeControl = new BehaviorSubject<double>(1.0);
        private readonly IResettableObservable<double> unmuteSmoother = VolumeSmoothingProvider.CreateUnMuteSmoother();
        private readonly IDisposable unmuteSubscription;
        private XAudio2 audio;
        private StreamingSourceVoiceListener listener;
        private XAudio2MasteringVoice masteringVoice;
        private SpeakerRepositionSubmixVoice speakerRepositionSubmixVoice;
        private ReverberationSubmixVoice reverberationSubmixVoice;
        /// <summary>
        /// Input channel count of the mastering voice, read anew in each BuildEngine; the weight
        /// calculator and every voice are sized by it.
        /// </summary>
        private int channels;
        private ActiveScene activeScene;
        private ObservableScene currentScene;
        private ObservableSoundInScene currentSound;
        /// <summary>
        /// At most one single sound exists at a time, because every path that starts one first
        /// calls StopCurrentSound.
        /// </summary>
        private PlayableSoundBase singleSound;
        /// <summary>
        /// Kept so the PlaybackFinished handler can be removed from the same model it was added to.
        /// </summary>
        private ObservableSound singleSoundModel;
        private bool currentSoundPlaying;

        /// <summary>
        /// Subscribes to device changes and then builds the engine with no explicit configuration,
        /// so a saved or default speaker setup is chosen. No active scene exists until ChangeScene
        /// is called.
        /// </summary>
        public Player(
            IAudioDeviceService deviceService,
            Func<IUnifiedDataRepository> repository,
            ActiveScene.Factory activeSceneFactory,
            ActiveSound.Factory activeSoundFactory,
            DirectPlaybackSound.Factory directSoundFactory)
        {
            this.deviceService = deviceService;
            this.repository = repository;
            this.activeSceneFactory = activeSceneFactory;
            this.activeSoundFactory = activeSoundFactory;
            this.directSoundFactory = directSoundFactory;
            deviceService.CurrentDeviceChanged += OnCurrentDeviceChanged;
            unmuteSubscription = unmuteSmoother.Subscribe(volumeControl.OnNext);
            BuildEngine(null);
        }

        /// <summary>
        /// Rebuilt with each engine from the chosen speaker configuration and passed to scenes and
        /// sounds when they are created.
        /// </summary>
        public ISoundWeightCalculator WeightCalculator { get; private set; }

        public ObservableScene CurrentScene
        {
            get { return currentScene; }
            private set { this.RaiseAndSetIfChanged(ref currentScene, value); }
        }

        public ObservableSoundInScene CurrentSound
        {
            get { return currentSound; }
            private set { this.RaiseAndSetIfChanged(ref currentSound, value); }
        }

        public bool CurrentSoundPlaying
        {
            get { return currentSoundPlaying; }
            private set { this.RaiseAndSetIfChanged(ref currentSoundPlaying, value); }
        }

        /// <summary>
        /// Passing the same scene object while an active scene exists does nothing. Otherwise the
        /// old active scene is stopped and disposed before the new one is built on the same voices.
        /// A null scene leaves none, and Play is never called here.
        /// </summary>
        public void ChangeScene(ObservableScene scene)
        {
            lock (gate)
            {
                if (ReferenceEquals(scene, CurrentScene) && activeScene != null)
                {
                    return;
                }

                DisposeActiveScene();
                CurrentScene = scene;
                CreateActiveScene();
            }
        }

        /// <summary>
        /// Touches only the scene; a single sound started by the other overloads plays on
        /// independently.
        /// </summary>
        public void Play()
        {
            lock (gate)
            {
                activeScene?.Play();
                if (CurrentScene != null)
                {
                    CurrentScene.IsPlaying = true;
                }
            }
        }

        /// <summary>
        /// If the scene is already current, ChangeScene returns early, so this call only resumes
        /// it.
        /// </summary>
        public void Play(ObservableScene scene)
        {
            ChangeScene(scene);
            Play();
        }

        /// <summary>
        /// The current single sound is stopped even when the new one is null or has no Sound, so
        /// such a call just clears it. The new sound uses the current engine's submixes with Loop
        /// off, and becomes CurrentSound only once it has started.
        /// </summary>
        public void Play(ObservableSoundInScene sound)
        {
            lock (gate)
            {
                StopCurrentSound();
                if (sound?.Sound == null)
                {
                    return;
                }

                var active = activeSoundFactory(sound, audio, listener, speakerRepositionSubmixVoice, reverberationSubmixVoice, channels, WeightCalculator, volumeControl);
                active.Loop = false;
                StartSingleSound(active, sound.Sound);
                CurrentSound = sound;
            }
        }

        /// <summary>
        /// Pause and Stop differ only in which ActiveScene method they call; both clear IsPlaying
        /// on the scene model.
        /// </summary>
        public void Pause()
        {
            lock (gate)
            {
                activeScene?.Pause();
                if (CurrentScene != null)
                {
                    CurrentScene.IsPlaying = false;
                }
            }
        }

        public void Stop()
        {
            lock (gate)
            {
                activeScene?.Stop();
                if (CurrentScene != null)
                {
                    CurrentScene.IsPlaying = false;
                }
            }
        }

        /// <summary>
        /// The time goes to the active scene unchanged, and is ignored when there is none.
        /// </summary>
        public void Seek(double time)
        {
            lock (gate)
            {
                activeScene?.Seek(time);
            }
        }

        /// <summary>
        /// Removes the handler before disposing, so a later PlaybackFinished from that model no
        /// longer reaches this player. With nothing playing, the call only resets CurrentSound to
        /// null and CurrentSoundPlaying to false.
        /// </summary>
        public void StopCurrentSound()
        {
            lock (gate)
            {
                if (singleSoundModel != null)
                {
                    singleSoundModel.PlaybackFinished -= OnSingleSoundFinished;
                    singleSoundModel = null;
                }

                singleSound?.Dispose();
                singleSound = null;
                CurrentSound = null;
                CurrentSoundPlaying = false;
            }
        }

        /// <summary>
        /// Sends the sound straight to the mastering voice on one output channel, bypassing the
        /// speaker and reverb submixes. CurrentSound is not set.
        /// </summary>
        public void PlayOnChannel(ObservableSound sound, int channel, ObservableAudioDeviceConfiguration configuration)
        {
            lock (gate)
            {
                StopCurrentSound();
                if (sound == null)
                {
                    return;
                }

                var direct = directSoundFactory(sound, audio, listener, channels, masteringVoice);
                direct.OutputChannel = channel;
                // With no configuration, or no speaker on that channel, VolumeScale keeps whatever
                // the factory gave it.
                var speaker = configuration?.Speakers.FirstOrDefault(s => s.ChannelNumber == channel);
                if (speaker != null)
                {
                    // Converts decibels to amplitude as 10^(dB/20): -6 dB gives about 0.501 and 0
                    // dB gives 1.
                    direct.VolumeScale = (float)Math.Pow(10, speaker.VolumeDb / 20d);
                }

                StartSingleSound(direct, sound);
            }
        }

        /// <summary>
        /// Rebuilding runs in the reverse order of teardown. The CurrentScene model is kept, so it
        /// gets a fresh active scene on the new engine, which is resumed if it was playing. A
        /// single sound is not restarted.
        /// </summary>
        public void SwitchAudioDevice(ObservableAudioDeviceConfiguration configuration)
        {
            lock (gate)
            {
                // Read first, because DisposeActiveScene stops the scene and the flag would then
                // be lost.
                var wasPlaying = activeScene?.IsPlaying ?? false;
                StopCurrentSound();
                DisposeActiveScene();
                DisposeEngine();
                BuildEngine(configuration);
                CreateActiveScene();
                if (wasPlaying)
                {
                    activeScene?.Play();
                }
            }
        }

        /// <summary>
        /// Restarts the smoother; what it then emits reaches volumeControl through the
        /// constructor's subscription.
        /// </summary>
        public void NotifyUnMuted()
        {
            unmuteSmoother.Reset();
        }

        /// <summary>
        /// The device event is unhooked first so a device change cannot rebuild the engine during
        /// teardown. volumeControl is disposed last, after everything that received it is gone.
        /// </summary>
        public void Dispose()
        {
            deviceService.CurrentDeviceChanged -= OnCurrentDeviceChanged;
            unmuteSubscription.Dispose();
            lock (gate)
            {
                StopCurrentSound();
                DisposeActiveScene();
                DisposeEngine();
            }

            volumeControl.Dispose();
        }

        /// <summary>
        /// Runs under gate, with the previous single sound already stopped by the caller.
        /// </summary>
        private void StartSingleSound(PlayableSoundBase sound, ObservableSound model)
        {
            singleSound = sound;
            singleSoundModel = model;
            model.PlaybackFinished += OnSingleSoundFinished;
            sound.Play();
            CurrentSoundPlaying = true;
        }

        private void OnSingleSoundFinished(object sender, EventArgs e)
        {
            StopCurrentSound();
        }

        /// <summary>
        /// Any change of current device rebuilds with a null configuration, so the speaker setup is
        /// looked up again for the new device.
        /// </summary>
        private void OnCurrentDeviceChanged(object sender, EventArgs e)
        {
            SwitchAudioDevice(null);
        }

        private void BuildEngine(ObservableAudioDeviceConfiguration configuration)
        {
            // When no device is current the default is used; with neither, device is null and
            // every device-based lookup below is skipped.
            var device = deviceService.CurrentDevice ?? deviceService.DefaultDevice;
            audio = XAudio2.CreateXAudio2();
            listener = new StreamingSourceVoiceListener();
            // The fixed 44100 Hz matches the rate SoundBufferCache resamples every sound to.
            masteringVoice = audio.CreateMasteringVoice(0, 44100, device?.InternalId as string);
            channels = masteringVoice.VoiceDetails.InputChannels;
            // The first non-null wins: the argument, the saved setup whose AudioDeviceId equals
            // the device's DeviceId, the device's own default, then a default for the channel
            // count. For example, a null argument and no saved setup for an active device gives
            // device.CreateConfiguration().
            configuration = configuration
                            ?? repository().AudioData?.Devices.FirstOrDefault(d => d.AudioDeviceId == device?.DeviceId)
                            ?? device?.CreateConfiguration()
                            ?? DefaultAudioSetups.DefaultSetupFor(channels);
            // Each voice's target must exist first, so the chain is built from the output
            // backwards: the speaker submix feeds the mastering voice, and the reverb submix feeds
            // the speaker submix.
            speakerRepositionSubmixVoice = SpeakerRepositionSubmixVoice.Create(audio, channels, masteringVoice, configuration);
            reverberationSubmixVoice = ReverberationSubmixVoice.Create(audio, speakerRepositionSubmixVoice.SubmixVoice, channels);
            WeightCalculator = new SoundWeightCalculator(configuration, channels);
            Log.Debug(nameof(BuildEngine), $"Output '{device?.DeviceName}' with {channels} channels");
        }

        /// <summary>
        /// Disposes from the reverb submix down to XAudio2 and then nulls every field, so a second
        /// call disposes nothing.
        /// </summary>
        private void DisposeEngine()
        {
            reverberationSubmixVoice?.Dispose();
            speakerRepositionSubmixVoice?.Dispose();
            masteringVoice?.Dispose();
            listener?.Dispose();
            audio?.Dispose();
            reverberationSubmixVoice = null;
            speakerRepositionSubmixVoice = null;
            masteringVoice = null;
            listener = null;
            audio = null;
        }

        /// <summary>
        /// Leaves activeScene null when there is no scene; HcpData is read from the repository each
        /// time a scene is created.
        /// </summary>
        private void CreateActiveScene()
        {
            if (CurrentScene == null)
            {
                return;
            }

            activeScene = activeSceneFactory(
                CurrentScene,
                repository().HcpData,
                audio,
                listener,
                speakerRepositionSubmixVoice,
                reverberationSubmixVoice,
                channels,
                WeightCalculator,
                volumeControl,
                false);
        }

        /// <summary>
        /// Stops the scene before disposing it and clears the model's IsPlaying, so the scene model
        /// no longer shows as playing.
        /// </summary>
        private void DisposeActiveScene()
        {
            if (activeScene == null)
            {
                return;
            }

            activeScene.Stop();
            activeScene.Dispose();
            activeScene = null;
            if (CurrentScene != null)
            {
                CurrentScene.IsPlaying = false;
            }
        }
    }
}
