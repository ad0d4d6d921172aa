/*
 * Plays one scene sound through XAudio2 and keeps its spatial mix current. The base class's source
 * voice sends to two submix voices. The speaker submix gets one weight per output channel from the
 * weight calculator, and the reverberation submix gets a single combined gain. Weights are
 * recomputed when the model's coordinates or volume change, when the external volume control
 * emits, and when the unmute smoother emits. Playback progress from the audio source is
 * republished through a BehaviorSubject, and the shared lock plus the disposed flag keep these
 * callbacks off the voice and subject once Dispose has run.
 */
using System;
using System.ComponentModel;
using System.Linq;
using CSCore.XAudio2;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Data.PlayerInterfaces;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Player.Internal
{
    [Component(Lifecycle.Transient, Ownership.External)]
    class ActiveSound : PlayableSoundBase
    {
        private readonly ISoundWeightCalculator soundWeightCalculator;
        private readonly IObservableSceneSound model;
        private SpeakerRepositionSubmixVoice speakerRepositionSubmixVoice;
        private ReverberationSubmixVoice reverberationSubmixVoice;

        private readonly System.Reactive.Subjects.BehaviorSubject<ProgressInfo> progressSubject;

        /// <summary>
        /// Restarted whenever the model becomes unmuted; each value it emits is passed to
        /// UpdateUnMuteScaling.
        /// </summary>
        private readonly IResettableObservable<double> unmuteControl;
        /// <summary>
        /// Both factors start at 1, so the first UpdateDsp applies the calculator's weights
        /// unscaled until the controls emit.
        /// </summary>
        private double volumeScaling = 1;
        private double unmuteScaling = 1;
        private readonly System.IDisposable subscriptions;

        public ActiveSound(
            IObservableSceneSound model,
            XAudio2 audio,
            StreamingSourceVoiceListener listener,
            SpeakerRepositionSubmixVoice speakerRepositionSubmixVoice,
            ReverberationSubmixVoice reverberationSubmixVoice,
            int channels,
            ISoundWeightCalculator soundWeightCalculator,
            System.IObservable<double> volumeControl)
            : base(model.Sound, audio, listener, channels)
        {
            this.model = model;
            this.Source.ProgressChanged += SoundSourceProgressChanged;
            // UpdateDsp sets output matrices for exactly these two submix voices, so they are
            // registered as sends before it first runs.
            this.SourceVoice.SetOutputVoices(
                new VoiceSendDescriptor(
                    VoiceSendFlags.None,
                    speakerRepositionSubmixVoice.SubmixVoice),
                new VoiceSendDescriptor(
                    VoiceSendFlags.None,
                    reverberationSubmixVoice.SubmixVoice));
            this.speakerRepositionSubmixVoice = speakerRepositionSubmixVoice;
            this.reverberationSubmixVoice = reverberationSubmixVoice;
            this.soundWeightCalculator = soundWeightCalculator;

            this.unmuteControl = VolumeSmoothingProvider.CreateUnMuteSmoother();
            this.subscriptions = new System.Reactive.Disposables.CompositeDisposable(
                volumeControl.Subscribe(UpdateVolumeScaling),
                this.unmuteControl.Subscribe(UpdateUnMuteScaling));

            UpdateDsp();
            this.model.PropertyChanged += SoundOnPropertyChanged;

            // The subject starts with the current progress, so each subscriber receives a value at
            // once, before playback reports any change.
            progressSubject = new System.Reactive.Subjects.BehaviorSubject<ProgressInfo>(
                new ProgressInfo(
                    this.Source.ProgressSeconds,
                    this.Length,
                    this.IsPlaying));
        }

        private void SoundOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            switch (propertyChangedEventArgs.PropertyName)
            {
                case nameof(IObservablePositionedSceneSound.Coordinates):
                case nameof(IObservableSceneSound.ActualVolume):
                    UpdateDsp();
                    break;
                // Only a change to unmuted restarts the smoother; becoming muted takes no action
                // in this switch.
                case nameof(IObservableSceneSound.IsMuted) when !model.IsMuted:
                    this.unmuteControl.Reset();
                    break;
            }
        }

        private void SoundSourceProgressChanged(object sender, EventArgs eventArgs)
        {
            PublishNewProgress();
        }

        private void UpdateVolumeScaling(double volumeScale)
        {
            volumeScaling = volumeScale;
            UpdateDsp();
        }

        private void UpdateUnMuteScaling(double volumeScale)
        {
            unmuteScaling = volumeScale;
            UpdateDsp();
        }

        /// <summary>
        /// The model's weights are scaled by the product of both factors, e.g. a volume scale of
        /// 0.5 and an unmute scale of 0.8 give 0.4. Weights are computed outside the lock. The
        /// voice calls run inside it and are skipped once disposed, because the base Dispose
        /// releases the voice under the same lock.
        /// </summary>
        private void UpdateDsp()
        {
            var speakerRepOut = soundWeightCalculator.CalculateWeights(model, volumeScaling * unmuteScaling);

            lock (Locker)
            {
                if (IsDisposed)
                {
                    return;
                }

                // Maps the one source channel to Channels speaker-submix channels, one weight
                // each.
                this.SourceVoice.SetOutputMatrix(
                    this.speakerRepositionSubmixVoice.SubmixVoice,
                    1,
                    Channels,
                    speakerRepOut);
                // The reverberation send is mono, and its gain is the Euclidean norm of the
                // weights. For example, weights 0.6 and 0.8 give sqrt(0.36 + 0.64) = 1.0, so the
                // reverb level follows overall loudness rather than direction.
                this.SourceVoice.SetOutputMatrix(
                    this.reverberationSubmixVoice.SubmixVoice,
                    1,
                    1,
                    new[] { (float)Math.Sqrt(speakerRepOut.Sum(w => w * w)) });
            }
        }

        public struct ProgressInfo
        {
            public ProgressInfo(double progressSeconds, double length, bool isPlaying)
            {
                ProgressSeconds = progressSeconds;
                Length = length;
                IsPlaying = isPlaying;
            }

            public double ProgressSeconds { get; }
            public double Length { get; }
            public bool IsPlaying { get; }
        }
        /// <summary>
        /// Takes the same parameters as the constructor, so a factory can create instances with
        /// per-sound arguments.
        /// </summary>
        public delegate ActiveSound Factory(
            IObservableSceneSound model,
            XAudio2 audio,
            StreamingSourceVoiceListener listener,
            SpeakerRepositionSubmixVoice speakerRepositionSubmixVoice,
            ReverberationSubmixVoice reverberationSubmixVoice,
            int channels,
            ISoundWeightCalculator soundWeightCalculator,
            System.IObservable<double> volumeControl);

        public System.IObservable<ProgressInfo> ProgressObservable => progressSubject;

        public bool Loop
        {
            get { return Source.Loop; }
            set
            {
                // Writes through to the audio source only when the value actually differs.
                if (Source.Loop != value)
                {
                    Source.Loop = value;
                }
            }
        }

        public override void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            // Subscriptions are disposed before the voice is released so volume callbacks stop
            // first. This happens outside the lock: an unmute tick holds the smoother's lock while
            // UpdateDsp waits for this one, and the smoother's Dispose waits for the tick.
            this.subscriptions.Dispose();

            lock (Locker)
            {
                // Checked again inside the lock because another thread may have completed Dispose
                // after the first check.
                if (IsDisposed)
                {
                    return;
                }

                // Progress events are unhooked before the base releases the voice, and subscribers
                // receive OnCompleted before the subject is disposed.
                Source.ProgressChanged -= SoundSourceProgressChanged;
                base.Dispose();
                progressSubject.OnCompleted();
                progressSubject.Dispose();
                this.model.PropertyChanged -= SoundOnPropertyChanged;
                // The submix voices are only dereferenced here; this class does not dispose them.
                this.speakerRepositionSubmixVoice = null;
                this.reverberationSubmixVoice = null;
            }
        }

        /// <summary>
        /// Runs under the lock so that no OnNext reaches the subject after Dispose has disposed it.
        /// </summary>
        protected override void PublishNewProgress()
        {
            lock (Locker)
            {
                if (IsDisposed)
                {
                    return;
                }

                progressSubject.OnNext(
                    new ProgressInfo(Source.ProgressSeconds, this.Length, this.IsPlaying));
            }
        }
    }
}
