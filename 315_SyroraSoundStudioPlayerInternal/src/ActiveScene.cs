/*
 * Plays one scene as a set of ActiveSound objects: one foreground sound per entry in the model's
 * Sounds, kept in a derived collection, plus an optional background sound rebuilt whenever the
 * model's Background changes. Whichever sound is longest plays without looping and drives scene
 * progress, through a ProgressSmoother, into the progress manager; all other sounds loop. Play,
 * Pause, Stop and Seek pass each call on to every sound under a lock on the sounds collection. The
 * shared progress field, in seconds, is the position that new and paused sounds seek to.
 * Foreground volume is the external volume control multiplied by a ramp factor computed from
 * progress, while the background uses the external control alone. A content-culture change stops
 * the scene and rebuilds the foreground sounds.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using CSCore.XAudio2;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Data.Observables.Hcp;
using Syrora.SoundStudio.Data.PlayerInterfaces;
using Syrora.SoundStudio.Data.Utils;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Registration;
using MoreLinq;
using ReactiveUI;

namespace Syrora.SoundStudio.Player.Internal {
    [Component(Lifecycle.Transient, Ownership.External)]
    internal sealed class ActiveScene : IDisposable {
        /// <summary>
        /// Delegate that callers use to create a scene; the constructor's sound factory, culture
        /// manager and smoothing provider are not among its parameters.
        /// </summary>
        public delegate ActiveScene Factory(ObservableScene model, ObservableHcpData hcpData,
            XAudio2 audio, StreamingSourceVoiceListener listener,
            SpeakerRepositionSubmixVoice speakerRepositionSubmixVoice,
            ReverberationSubmixVoice reverberationSubmixVoice,
            int channels, ISoundWeightCalculator soundWeightCalculator, IObservable<double> volumeControl, bool isAmbient);

        private readonly ObservableScene model;
        private readonly ObservableHcpData hcpData;
        private readonly int channels;
        private readonly ISoundWeightCalculator soundWeightCalculator;
        /// <summary>
        /// Ramp factor for foreground volume; it starts at 1.0 so CombineLatest can emit as soon as
        /// the volume control does, before any progress has arrived.
        /// </summary>
        private readonly BehaviorSubject<double> rampScaling = new BehaviorSubject<double>(1.0);

        private readonly ProgressSmoother progressSmoother;
        private readonly ActiveSound.Factory newActiveSound;
        private readonly ICurrentCultureManager currentCultureManager;
        private readonly IObservable<double> volumeControl;
        private readonly IVolumeSmoothingProvider smoothingProvider;
        /// <summary>
        /// Signalling this makes the derived sounds collection rebuild every foreground sound from
        /// the model.
        /// </summary>
        private readonly Subject<Unit> resetSoundsSubject;

        private readonly IReactiveDerivedList<ActiveSound> sounds;
        private readonly IDisposable soundsItemsAdded;
        private readonly IDisposable soundsChanged;
        private readonly IDisposable contentCultureChangedSubscription;
        private readonly IDisposable updateBackgroundSubscription;
        private readonly IDisposable volumeControlConnection;
        /// <summary>
        /// Shared by every foreground sound; Replay(1) hands each newly created sound the latest
        /// combined volume at once.
        /// </summary>
        private readonly IConnectableObservable<double> combinedVolumeControl;
        private readonly IProgressManager progressManager;

        /// <summary>
        /// Kept outside the sounds collection; null when the model has no background or its Sound
        /// is null.
        /// </summary>
        private ActiveSound backgroundSound;
        /// <summary>
        /// The sound whose progress drives the scene; it is changed through the LongestSound
        /// property so looping stays consistent, except in Dispose.
        /// </summary>
        private ActiveSound longestSound;
        private XAudio2 audio;
        private StreamingSourceVoiceListener listener;
        private SpeakerRepositionSubmixVoice speakerRepositionSubmixVoice;
        private ReverberationSubmixVoice reverberationSubmixVoice;
        private IDisposable longestSoundSubscription;
        /// <summary>
        /// Scene position in seconds; new sounds and paused sounds are sought to it.
        /// </summary>
        private double progress;

        public ActiveScene(ObservableScene model, ObservableHcpData hcpData,
            XAudio2 audio, StreamingSourceVoiceListener listener,
            SpeakerRepositionSubmixVoice speakerRepositionSubmixVoice,
            ReverberationSubmixVoice reverberationSubmixVoice,
            int channels, ISoundWeightCalculator soundWeightCalculator, ActiveSound.Factory newActiveSound,
            ICurrentCultureManager currentCultureManager,
            IObservable<double> volumeControl, IVolumeSmoothingProvider smoothingProvider) {
            this.model = model;
            this.hcpData = hcpData;
            this.newActiveSound = newActiveSound;
            this.currentCultureManager = currentCultureManager;
            this.volumeControl = volumeControl;
            this.smoothingProvider = smoothingProvider;
            this.audio = audio;
            this.listener = listener;
            this.speakerRepositionSubmixVoice = speakerRepositionSubmixVoice;
            this.reverberationSubmixVoice = reverberationSubmixVoice;
            this.channels = channels;
            this.soundWeightCalculator = soundWeightCalculator;

            progressManager = model.GetProgressManager();
            progressSmoother = new ProgressSmoother();
            // Smoother events feed the smoothed position back into this object and the progress
            // manager; Dispose unhooks both handlers.
            progressSmoother.ProgressUpdated += OnProgressSmootherProgressUpdated;
            progressSmoother.StreamEnded += OnProgressSmootherStreamEnded;

            resetSoundsSubject = new Subject<Unit>();
            // Multiplies the ramp by the volume, e.g. a ramp of 0.5 with a volume of 0.8 gives
            // 0.4; it is connected right away so the value is live before any sound subscribes.
            combinedVolumeControl =
                rampScaling.CombineLatest(volumeControl, (a, b) => a * b).Replay(1);
            volumeControlConnection = combinedVolumeControl.Connect();

            // Stop resets progress to 0 before the reset signal, so the rebuilt foreground sounds
            // all seek to the start.
            contentCultureChangedSubscription = Observable.FromEventPattern(
                h => this.currentCultureManager.ContentCultureChanged += h,
                h => this.currentCultureManager.ContentCultureChanged -= h)
                .Subscribe(_ => {
                    Stop();
                    resetSoundsSubject.OnNext(Unit.Default);
                });

            // Maps each model sound to an ActiveSound through CreateForegroundSound, disposes
            // sounds removed from the model, and rebuilds all of them when resetSoundsSubject
            // fires.
            sounds = this.model.Sounds.BlockItemChangedEvents().CreateDerivedCollection(CreateForegroundSound,
                removed => { removed.Dispose(); }, resetSourceEvent: resetSoundsSubject);

            // A sound added while the scene plays starts at once; it was already sought to the
            // current progress when it was created.
            soundsItemsAdded = sounds.ItemsAdded.Where(s => IsPlaying).Subscribe(s => s.Play());
            // Any change to the collection may change which sound is longest.
            soundsChanged = sounds.Changed.Subscribe(ls => UpdateLongestSound());

            // Runs on the main thread: the old background is paused and disposed, a new one is
            // built, the longest sound is recomputed, reverberation is reapplied from the model,
            // and the new background starts if the scene is still playing.
            updateBackgroundSubscription =
                this.WhenAnyValue(x => x.model.Background)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(background => {
                        lock (sounds) {
                            backgroundSound?.Pause();
                            backgroundSound?.Dispose();
                            backgroundSound = background == null ? null : CreateBackgroundSound(background);
                            UpdateLongestSound();

                            reverberationSubmixVoice.SetReverberation(model.Reverberation);

                            if (IsPlaying) {
                                backgroundSound?.Play();
                            }
                        }
                    });

            // Sets the initial longest sound from the sounds already present.
            UpdateLongestSound();
        }

        /// <summary>
        /// True while any foreground sound or the background plays; the lock holds the collection
        /// steady during the scan.
        /// </summary>
        public bool IsPlaying {
            get {
                lock (sounds) {
                    return sounds.Any(s => s.IsPlaying) || (backgroundSound?.IsPlaying ?? false);
                }
            }
        }

        /// <summary>
        /// Changing it moves the non-looping role: the old longest sound goes back to looping, and
        /// the new one plays once with its progress forwarded to UpdateProgress on the main thread.
        /// With no sound left, the smoother is reset to zero.
        /// </summary>
        private ActiveSound LongestSound {
            get { return longestSound; }
            set {
                if (longestSound == value) {
                    return;
                }

                longestSoundSubscription?.Dispose();
                if (longestSound != null) {
                    longestSound.Loop = true;
                }
                if (value != null) {
                    value.Loop = false;
                    longestSoundSubscription = value.ProgressObservable.ObserveOn(RxApp.MainThreadScheduler)
                        .Subscribe(UpdateProgress);
                }
                else {
                    // Make sure faders are reset
                    progressSmoother.UpdateProgress(0, 0, false);
                }
                longestSound = value;
            }
        }

        /// <summary>
        /// Unhooks the smoother events and the subscriptions first, then disposes the sounds under
        /// the lock.
        /// </summary>
        public void Dispose() {
            progressSmoother.Dispose();
            progressSmoother.StreamEnded -= OnProgressSmootherStreamEnded;
            progressSmoother.ProgressUpdated -= OnProgressSmootherProgressUpdated;

            contentCultureChangedSubscription.Dispose();

            resetSoundsSubject.OnCompleted();
            resetSoundsSubject.Dispose();

            volumeControlConnection.Dispose();
            updateBackgroundSubscription?.Dispose();
            rampScaling.Dispose();

            // Clearing the field directly skips the setter, so no Loop change or smoother reset
            // happens.
            longestSound = null;
            longestSoundSubscription?.Dispose();
            longestSoundSubscription = null;

            soundsItemsAdded.Dispose();
            soundsChanged.Dispose();

            lock (sounds) {
                foreach (var sound in sounds)
                    sound.Dispose();
                sounds.Dispose();

                (backgroundSound as IDisposable)?.Dispose();
            }

            audio = null;
            listener = null;
            speakerRepositionSubmixVoice = null;
            reverberationSubmixVoice = null;
        }

        /// <summary>
        /// Captures progress once so every sound pauses at the same position; when the scene is not
        /// playing, nothing changes.
        /// </summary>
        public void Pause() {
            lock (sounds) {
                if (!IsPlaying) {
                    return;
                }

                var seekProgress = progress;
                foreach (var sound in sounds) {
                    sound.Pause();
                    sound.Seek(seekProgress);
                }
                backgroundSound?.Pause();
                backgroundSound?.Seek(seekProgress);

                progress = seekProgress;
            }
        }

        public void Play() {
            lock (sounds) {
                if (IsPlaying) {
                    return;
                }

                // If the longest sound had reached its end, only it is rewound; the looping sounds
                // carry on, and progress is updated later as the longest sound reports through
                // UpdateProgress.
                if (LongestSound != null) {
                    if (progress >= LongestSound.Length) {
                        LongestSound.Seek(0);
                    }
                }
                foreach (var sound in sounds) {
                    sound.Play();
                }
                backgroundSound?.Play();
            }
        }

        public void Stop() {
            lock (sounds) {
                // Already stopped at the start, so there is nothing to do.
                if (!IsPlaying && progress == 0.0) {
                    return;
                }
                progress = 0.0;
                foreach (var sound in sounds) {
                    sound.Stop();
                }
                backgroundSound?.Stop();
            }
        }

        /// <summary>
        /// Moves the scene position and every sound to the same point, in seconds.
        /// </summary>
        internal void Seek(double seekProgress) {
            lock (sounds) {
                progress = seekProgress;

                foreach (var sound in sounds) {
                    sound.Seek(seekProgress);
                }
                backgroundSound?.Seek(seekProgress);
            }
        }

        /// <summary>
        /// Feeds the smoother, treats a zero or negative length as position 0, and recomputes the
        /// ramp from position and length; the ramp reaches only foreground sounds.
        /// </summary>
        private void UpdateProgress(ActiveSound.ProgressInfo pi) {
            progressSmoother.UpdateProgress(pi.ProgressSeconds, pi.Length, pi.IsPlaying);
            progress = pi.Length > 0 ? pi.ProgressSeconds : 0;

            // Once nothing listens to the ramp, for example after the volume connection is
            // disposed, no ramp value is pushed.
            if (!rampScaling.HasObservers) {
                return;
            }
            rampScaling.OnNext(smoothingProvider.CalculateSmoothing(pi.ProgressSeconds, pi.Length));
        }

        /// <summary>
        /// Foreground sounds get the ramped combinedVolumeControl and loop; UpdateLongestSound
        /// later turns looping off for the longest one.
        /// </summary>
        private ActiveSound CreateForegroundSound(IObservableSceneSound sound) {
            var newSound = newActiveSound(sound, audio, listener, speakerRepositionSubmixVoice,
                reverberationSubmixVoice, channels, soundWeightCalculator, combinedVolumeControl);

            SeekNewSound(newSound);
            newSound.Loop = true;

            return newSound;
        }

        private ActiveSound CreateBackgroundSound(IObservableSceneSound sound) {
            // A background entry without a Sound yields no background sound.
            if (sound?.Sound == null) {
                return null;
            }
            // The background uses volumeControl alone, so the progress ramp never scales it.
            var newSound = newActiveSound(sound, audio, listener, speakerRepositionSubmixVoice,
                reverberationSubmixVoice, channels, soundWeightCalculator, volumeControl);

            SeekNewSound(newSound);
            newSound.Loop = true;

            return newSound;
        }

        /// <summary>
        /// Aligns a new sound with the scene. If the scene is stopped at or past the end of the
        /// longest sound, it is rewound first. For example, with a 60 s longest sound, progress at
        /// 60 and nothing playing, LongestSound seeks to 0, progress becomes 0 and the new sound
        /// seeks to 0.
        /// </summary>
        private void SeekNewSound(ActiveSound newSound) {
            if (LongestSound != null && !IsPlaying && progress >= LongestSound.Length) {
                LongestSound.Seek(0);
                progress = 0;
            }
            newSound.Seek(progress);
        }

        /// <summary>
        /// Takes the smoothed time as the scene position and reports it together with the longest
        /// sound's length and the play state.
        /// </summary>
        private void OnProgressSmootherProgressUpdated(object sender, EventArgs e) {
            progress = progressSmoother.TimeProgress;
            progressManager.UpdateProgress(progress, LongestSound.Length, IsPlaying);
        }

        /// <summary>
        /// The longest sound ended. With scene looping on, every sound is sought to 0; otherwise
        /// the scene stops, the smoother stops and the progress manager is told that playback
        /// finished.
        /// </summary>
        private void OnProgressSmootherStreamEnded(object sender, EventArgs e) {
            if (hcpData.LoopScenes) {
                // The monitor is reentrant, so Seek taking the same lock again does not block.
                lock (sounds) {
                    Seek(0);
                }
            }
            else {
                Stop();
                progressSmoother.Stop();
                progressManager.PlaybackFinished();
            }
        }

        /// <summary>
        /// Picks the longest foreground sound, with ties going to the earliest. The background
        /// replaces it only if strictly longer: foreground sounds of 30 s and 45 s with a 45 s
        /// background keep the 45 s foreground sound.
        /// </summary>
        private void UpdateLongestSound() {
            lock (sounds) {
                var longest = sounds.Any()
                    ? sounds.MaxBy(s => s.Length).First()
                    : null;

                if (backgroundSound != null && (longest == null ||
                    backgroundSound.Length > longest.Length)) {
                    longest = backgroundSound;
                }

                LongestSound = longest;
            }
        }
    }
}
