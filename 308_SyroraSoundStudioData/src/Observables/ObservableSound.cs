/*
 * Represents one sound as an editable, observable object with id, title, symbol, picture, tags,
 * duration and an audio resource address. Setting AudioResourceUri looks up a sound buffer in the
 * cache and registers a weak change handler on the new URI object. It also clears the cached
 * HasAudioResource answer, so the next read asks the data repository again. GetProgressManager
 * hands out a ProgressManager that only forwards playback-finished; progress updates are rejected
 * with an exception.
 */
namespace Syrora.SoundStudio.Data.Observables {
    using System;
    using System.Collections.Generic;
    using System.Reactive.Disposables;
    using Syrora.SoundStudio.Data.Models;
    using Syrora.SoundStudio.Data.PlayerInterfaces;
    using Syrora.SoundStudio.Localization;
    using Syrora.SoundStudio.Model;
    using Syrora.SoundStudio.Registration;
    using ReactiveUI;
    using Weakly;

    [Component(Ownership = Ownership.Internal)]
    public sealed class ObservableSound : EditableObject, IDataRepositoryObject, ISoundInfoModel, ITitleModel {
        public const string BackgroundSoundTitle = @"Background";

        private readonly IUnifiedDataRepository dataRepository;
        private readonly ISoundBufferCache soundBufferCache;
        /// <summary>
        /// Null means the answer is unknown and must be fetched from the repository on the next
        /// read.
        /// </summary>
        private bool? hasAudioResource;
        private IEditableLocalized<Uri> audioResourceUri;
        private Guid id;
        private IEditableLocalized<string> title;
        private SoundSymbol symbol;
        private ObservablePicture picture;
        private IProgressManager progressManager;
        private bool isHidden;
        private string duration;
        /// <summary>
        /// Subscription to the current URI object; it is disposed before a new URI is assigned, so
        /// an old URI no longer resets this sound's state.
        /// </summary>
        private IDisposable audioResourceUriSubscription;

        public ObservableSound(IUnifiedDataRepository dataRepository, ISoundBufferCache soundBufferCache) {
            this.Id = Guid.NewGuid();
            this.Tags = new ReactiveList<ObservableTag>();
            // Registering the tag list with TrackCollection mirrors how the scene registers its
            // sound list.
            this.TrackCollection(this.Tags);
            this.dataRepository = dataRepository;
            this.soundBufferCache = soundBufferCache;
        }

        public event EventHandler PlaybackFinished;

        public bool IsPreset { get; set; }

        public IEditableLocalized<Uri> AudioResourceUri {
            get {
                return this.audioResourceUri;
            }

            set {
                // Order matters here: the old subscription is dropped first, then the new URI is
                // stored, its buffer is fetched and a weak handler is registered.
                // AudioResourceUriChanged is called once directly so the cached answer is cleared
                // even if the URI never changes later.
                this.audioResourceUriSubscription?.Dispose();
                this.SetPropertyWithImpactOnDirty(ref this.audioResourceUri, value);
                this.SoundBuffer = this.soundBufferCache.GetSoundBufferFor(this.audioResourceUri);
                this.audioResourceUriSubscription = this.audioResourceUri.RegisterPropertyChangedWeak(this, (that, sender, args) => that.AudioResourceUriChanged()); 
                this.AudioResourceUriChanged();
            }
        }

        public bool HasAudioResource {
            get {
                // The repository is asked at most once per URI value; AudioResourceUriChanged
                // clears the cache so the next read asks again.
                if (!this.hasAudioResource.HasValue) {
                    this.hasAudioResource = this.dataRepository.HasResource(this.AudioResourceUri.Value);
                }

                return this.hasAudioResource.Value;
            }
        }

        public Guid Id {
            get {
                return this.id;
            }

            set {
                this.SetPropertyWithImpactOnDirty(ref this.id, value);
            }
        }

        // ITitleModel
        public IEditableLocalized<string> Title {
            get {
                return this.title;
            }

            set {
                this.SetPropertyWithImpactOnDirty(ref this.title, value);
            }
        }

        public SoundSymbol Symbol {
            get {
                return this.symbol;
            }

            set {
                this.SetPropertyWithImpactOnDirty(ref this.symbol, value);
            }
        }

        public bool IsHidden {
            get {
                return this.isHidden;
            }

            set {
                this.SetPropertyWithImpactOnDirty(ref this.isHidden, value);
            }
        }

        public string Duration {
            get {
                return this.duration;
            }

            set {
                this.SetPropertyWithImpactOnDirty(ref this.duration, value);
            }
        }

        public ILocalized<string> ToolTip {
            get {
                // Builds a fresh constant string on each read from the localized template and the
                // current title value, so it reflects whichever language and title are current at
                // that moment.
                return string.Format(
                    ScenesResources.Current.SceneEditorViewBackgroundSoundToolTip.Value,
                    this.Title.Value).ToConstantLocalized();
            }
        }

        // End of IDataRepositoryObject
        // ViewModel requirements (Used by views, but not by data repo)
        public IReactiveList<ObservableTag> Tags {
            get;
        }

        public DateTime CreationTimestamp {
            get;
            set;
        }

        public ISoundBufferAccessor SoundBuffer { get; private set; }

        /// <summary>
        /// Clears the cached resource answer and raises AudioResourceUri, which both the setter and
        /// the URI's own change handler rely on.
        /// </summary>
        void AudioResourceUriChanged() {
            this.hasAudioResource = null;
            this.RaisePropertyChanged(nameof(this.AudioResourceUri));
        }

        private class ProgressManager : IProgressManager {
            private readonly ObservableSound sound;

            public ProgressManager(ObservableSound sound) {
                this.sound = sound;
            }

            public void PlaybackFinished() {
                this.sound.RaisePlaybackFinished();
            }

            public void UpdateProgress(double current, double length, bool isPlaying) {
                // Sounds only report playback finished; any progress call ends in this exception.
                throw new Exception("UpdateProgress should never be called for sounds");
            }
        }

        public ObservablePicture Picture {
            get {
                return this.picture;
            }

            set {
                this.SetPropertyWithImpactOnDirty(ref this.picture, value);
            }
        }

        public IDataRepositoryObject CloneDeep() {
            // The values go straight into the fields, so the AudioResourceUri setter's buffer
            // lookup and change subscription do not run for the clone; the tags are added to the
            // clone's own new list.
            var result = new ObservableSound(this.dataRepository, this.soundBufferCache) {
                audioResourceUri = this.audioResourceUri,
                id = this.id,
                title = this.title,
            };
            result.Tags.AddRange(this.Tags);
            return result;
        }

        public IProgressManager GetProgressManager() {
            // Created on first request and reused afterwards, in the same way as the scene's
            // progress updater.
            return this.progressManager ?? (this.progressManager = new ProgressManager(this));
        }

        void RaisePlaybackFinished() {
            this.PlaybackFinished?.Invoke(this, EventArgs.Empty);
        }

        public
        delegate ObservableSound
        Factory();
    }
}
