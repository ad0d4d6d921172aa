/*
 * Holds one scene as an editable, observable object: foreground sounds, an optional background,
 * tags, title, picture, volume and playback state. It also exposes a single ChangeSource stream
 * that carries every statistics-relevant change. That stream merges four inputs: each sound's own
 * change source, Remove and Add notifications derived from changes to the sound list, the current
 * background's change source, and background Add and Remove notifications pushed by the Background
 * setter. Playback reaches the scene through the ProgressUpdater from GetProgressManager. It
 * updates timing and playing state, passes progress on to every sound, and raises
 * PlaybackFinished.
 */
namespace Syrora.SoundStudio.Data.Observables {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using Syrora.SoundStudio.Data.Models;
    using Syrora.SoundStudio.Data.PlayerInterfaces;
    using Syrora.SoundStudio.Localization;
    using Syrora.SoundStudio.Model;
    using Syrora.SoundStudio.Observables;
    using Syrora.SoundStudio.Registration;
    using ReactiveUI;

    [Component(Ownership = Ownership.Internal)]
    [DebuggerDisplay("Title = {Title.Value}, Id = {Id}")]
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Subject does not free any resource in it's Dispose method.")]
    public sealed class ObservableScene : EditableObject, IDataRepositoryObject, ITitleModel, IStatisticsChangeSource {
        /// <summary>
        /// Meters from origo to the edge of the scene circle where sounds playing at center is full volume
        /// </summary>
        public const double SceneRadius = 5;

        /// <summary>
        /// Meters from origo to the edge of the parking space.
        /// Sounds outside this space cannot be moved.
        /// </summary>
        public const double ParkingSpaceRadius = 5.3;   // Must be larger than the scene radius

        /// <summary>
        /// The maximum amount of foreground sounds in one scene
        /// </summary>
        public const int MaxForegroundSounds = 10;

        /// <summary>
        /// Readonly so the subscriptions wired in the private constructor stay attached to this one
        /// list instance.
        /// </summary>
        private readonly IReactiveList<ObservableSoundInScene> sounds;
        private Guid id;
        private IEditableLocalized<string> title;
        private ObservablePicture picture;
        private IProgressManager progressManager;
        private ObservableBackgroundInScene background;
        private double volume;
        private bool isPlaying;
        private bool isOpenForEditing;

        /// <summary>
        /// Starts with empty tag and sound lists and a fresh Id; all wiring happens in the private
        /// constructor it chains to.
        /// </summary>
        public ObservableScene()
            : this(new ReactiveList<ObservableTag>(), new ReactiveList<ObservableSoundInScene>()) {
            this.Id = Guid.NewGuid();
        }

        /// <summary>
        /// The tags go into a new list that holds the same tag objects, while each sound is
        /// deep-cloned through its CloneDeep; id, title and background are assigned to the fields
        /// directly, and picture goes through its property setter.
        /// </summary>
        private ObservableScene(ObservableScene source)
            : this(new ReactiveList<ObservableTag>(source.Tags), new ReactiveList<ObservableSoundInScene>(source.Sounds.Select(s => s.CloneDeep()))) {
            this.id = source.id;
            this.title = source.title;
            this.background = source.background;
            this.Picture = source.picture;
        }


        // IDataRepositoryObject
        public event EventHandler PlaybackFinished;
        public bool IsPreset { get; set; }
        public bool IsBeingDeleted { get; set; }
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

        public IReactiveList<ObservableSoundInScene> Sounds {
            get {
                return this.sounds;
            }
        }

        public ISoundBufferAccessor SceneBufferAccessor {
            get;
            private set;
        }

        // Used from playback controller to get a single object to monitor for
        // scene and contained sound's data changes. By merging this with IPlayer
        // events the statistics subsystem can be made to listen to all stat.-
        // relevant changes in this scene.
        public IObservable<IStatisticsImpactingProperty> ChangeSource {
            get;
        }

        // End of IDataRepositoryObject
        // ViewModel requirements (Used by views, but not by data repo)

        private readonly object statisticsLock = new object();
        /// <summary>
        /// Carries the background Add and Remove notifications raised in the Background setter; it
        /// is merged last into ChangeSource.
        /// </summary>
        private readonly Subject<IStatisticsImpactingProperty> changeSubject = new Subject<IStatisticsImpactingProperty>();
        /// <summary>
        /// Holds the change source of the current background and starts as an empty stream; Switch
        /// in ChangeSource drops the previous background's stream whenever a new one is pushed.
        /// </summary>
        private readonly BehaviorSubject<IObservable<IStatisticsImpactingProperty>> backgroundSubject = new BehaviorSubject<IObservable<IStatisticsImpactingProperty>>(Observable.Empty<IStatisticsImpactingProperty>());

        /// <summary>
        /// Both other constructors pass through here, so every instance gets the same subscriptions
        /// and ChangeSource composition.
        /// </summary>
        private ObservableScene(IReactiveList<ObservableTag> tags, IReactiveList<ObservableSoundInScene> sounds) {
            this.sounds = sounds;
            TrackCollection(sounds);

            // Notify dependent properties when sounds are changed
            this.sounds.ItemChanged.Merge<object>(this.sounds.Changed).Merge<object>(this.ObservableForProperty(x => x.Background)).Subscribe(_ => {
                this.RaisePropertyChanged(nameof(this.CanPlay));
            });

            // Changing fires before the list mutates, so HandleReset can still see the sounds a
            // Reset is about to drop; Changed fires afterwards and reports the resulting state.
            // For example, clearing a list of 3 sounds yields 3 Removes from Changing and no Adds
            // from Changed, because the list is then empty.
            ChangeSource = Observable.Merge(
                Observable.Merge(
                    Observable.Merge(
                        Observable.Merge(
                            Sounds.TrackedMerge(s => s.ChangeSource),
                            Sounds.Changing.SelectMany(this.HandleReset)),
                        Sounds.Changed.SelectMany(this.ToStatisticsNotification)),
                    backgroundSubject.Switch()),
                changeSubject);

            // A change to the scene tags marks the scene dirty and refreshes SceneAndSoundsTags,
            // which includes these tags.
            Tags = tags;
            Tags.Changed.Subscribe(_ => {
                RaisePropertyChangedAndSetDirty(nameof(this.Tags));
                this.RaisePropertyChanged(nameof(this.SceneAndSoundsTags));
            });

            // A new scene gets an editable empty title, so Title is not null before anything
            // assigns it.
            title = new ConstantLocalized<string>(string.Empty).ToEditable();
        }

        /// <summary>
        /// Only Reset produces output, namely one Remove per sound still held; ToArray takes a
        /// snapshot so the enumeration is not affected by the list mutating afterwards. The scene's
        /// hash code is the scene key used in every notification.
        /// </summary>
        private IEnumerable<IStatisticsImpactingProperty> HandleReset(NotifyCollectionChangedEventArgs args) {
            if (args.Action != NotifyCollectionChangedAction.Reset) {
                yield break;
            }

            var sounds = this.sounds.ToArray();
            foreach (var sound in sounds) {
                yield return StatisticsImpactingProperty.Remove(sound, this.GetHashCode());
            }
        }

        /// <summary>
        /// Turns a completed list change into statistics notifications: Remove for each removed
        /// sound, Add for each added one, both for Replace (old ones first), and Add for every
        /// current sound after a Reset. Move produces nothing, and OfType skips items that are not
        /// ObservableSoundInScene.
        /// </summary>
        private IEnumerable<IStatisticsImpactingProperty> ToStatisticsNotification(NotifyCollectionChangedEventArgs args) {
            switch (args.Action) {
                case NotifyCollectionChangedAction.Add:
                    foreach (var item in args.NewItems.OfType<ObservableSoundInScene>()) {
                        yield return StatisticsImpactingProperty.Add(item, GetHashCode());
                        // Because this is an iterator, PublishValues runs only when the next item
                        // is requested, which is after the Add above has been handed downstream,
                        // so the sound's current values follow its Add.
                        item.PublishValues();
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var item in args.OldItems.OfType<ObservableSoundInScene>()) {
                        yield return StatisticsImpactingProperty.Remove(item, this.GetHashCode());
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    foreach (var item in args.OldItems.OfType<ObservableSoundInScene>()) {
                        yield return StatisticsImpactingProperty.Remove(item, this.GetHashCode());
                    }
                    foreach (var item in args.NewItems.OfType<ObservableSoundInScene>()) {
                        yield return StatisticsImpactingProperty.Add(item, this.GetHashCode());
                        item.PublishValues();
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    var sounds = this.sounds.ToArray();
                    foreach (var sound in sounds) {
                        yield return StatisticsImpactingProperty.Add(sound, this.GetHashCode());
                        sound.PublishValues();
                    }
                    break;
            }
        }

        private double length;
        public double Progress {
            get {
                // Ratio of elapsed time to total length; for example, 30 s of 120 s gives 0.25. A
                // zero length yields 1 instead of dividing by zero.
                return this.Length != 0 ? this.CurrentTime / this.Length : 1;
            }
        }

        // In seconds
        public double Length {
            get {
                return this.length;
            }
            private set {
                // Differences of 0.001 s or less are ignored without raising any notification; for
                // example, 120.0004 after 120 leaves 120 in place.
                if (Math.Abs(this.length - value) > 0.001) {
                    this.RaisePropertyChanging(nameof(this.Length));
                    this.length = value;
                    this.RaisePropertyChanged(nameof(this.Length));
                }
            }
        }

        public bool CanPlay {
            get {
                // A background whose sound has an audio resource is enough to play; otherwise at
                // least one foreground sound needs one. A scene with no background and no sounds
                // gives false.
                if ((this.Background?.Sound == null) || !this.Background.Sound.HasAudioResource) {
                    return this.Sounds.Any(s => s.Sound.HasAudioResource);
                }
                return true;
            }
        }

        // In seconds
        public double CurrentTime {
            get;
            private set;
        }
        public IReactiveList<ObservableTag> Tags {
            get;
        }

        public bool IsOpenForEditing {
            get {
                return this.isOpenForEditing;
            }

            set {
                if (this.isOpenForEditing == value) {
                    return;
                }
                this.RaiseAndSetIfChanged(ref this.isOpenForEditing, value);
            }
        }

        public IEnumerable<ObservableTag> SoundTags {
            get {
                // Distinct removes repeats across sounds. SceneAndSoundsTags below concatenates
                // without Distinct, so a tag on both the scene and a sound appears twice there.
                return this.Sounds.SelectMany(s => s.Sound.Tags).Distinct();
            }
        }

        public IEnumerable<ObservableTag> SceneAndSoundsTags {
            get {
                return this.Tags.Concat(this.SoundTags);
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

        public ObservableBackgroundInScene Background {
            get {
                return this.background;
            }

            set {
                // Assigning the same background again does nothing, so no duplicate Remove and Add
                // pair is emitted.
                if (value == this.background) {
                    return;
                }

                // The Remove for the old background is sent before the field changes and the Add
                // for the new one after, followed by PublishValues for its current values. Only
                // backgrounds with a Sound produce these notifications, but backgroundSubject is
                // switched in every case, and to an empty stream when the new background is null.
                if (this.background?.Sound != null) {

                    changeSubject.OnNext(StatisticsImpactingProperty.Remove(this.background, this.GetHashCode()));
                }
                this.SetPropertyWithImpactOnDirty(ref this.background, value);
                if (this.background?.Sound != null) {
                    changeSubject.OnNext(StatisticsImpactingProperty.Add(this.background, this.GetHashCode()));
                    this.background.PublishValues();
                }
                backgroundSubject.OnNext(this.background?.ChangeSource ?? Observable.Empty<IStatisticsImpactingProperty>());
                this.RaisePropertyChanged(nameof(this.CanPlay));
            }
        }

        public double Volume
        {
            get {
                return this.volume;
            }

            set {
                // Changes of 0.01 or less are ignored. Otherwise the new value is pushed to
                // VolumeScaling on each sound currently in the list.
                if (Math.Abs(value - this.volume) > 0.01) {
                    this.RaiseAndSetIfChanged(ref this.volume, value);
                    foreach (ObservableSoundInScene sound in this.Sounds) {
                        sound.VolumeScaling = this.volume;
                    }
                }
            }
        }

        public bool IsPlaying {
            get {
                return this.isPlaying;
            }

            set {
                this.RaiseAndSetIfChanged(ref this.isPlaying, value);
            }
        }

        public Reverberation Reverberation {
            get {
                // Falls back to Reverberation.Nothing when there is no background or the
                // background has no Background.
                return this.Background?.Background?.Reverberation ?? Reverberation.Nothing;
            }
        }

        public IDataRepositoryObject CloneDeep() {
            return new ObservableScene(this);
        }

        public IProgressManager GetProgressManager() {
            // Created on first request and reused afterwards, so every caller gets the same
            // updater.
            return this.progressManager ?? (this.progressManager = new ProgressUpdater(this));
        }

        /// <summary>
        /// Returns true once the scene already holds MaxForegroundSounds sounds; for example, 10
        /// sounds gives true, 9 gives false.
        /// </summary>
        public bool IsSoundNumberLimitExceeded(ObservableSoundInScene sound) {
            return this.Sounds.Count >= MaxForegroundSounds;
        }

        /// <summary>
        /// Clearing the list triggers the Reset path, which emits Removes for all sounds, and
        /// setting Background through its setter publishes its Remove and switches the background
        /// stream to empty.
        /// </summary>
        public void ResetNew() {
            sounds.Clear();
            Background = null;
        }

        public void PublishValues() {
        }


        /// <summary>
        /// Passes the player's callbacks through to the scene's private progress and
        /// playback-finished methods.
        /// </summary>
        private class ProgressUpdater : IProgressManager {
            private readonly ObservableScene scene;

            internal ProgressUpdater(ObservableScene scene) {
                this.scene = scene;
            }

            public void PlaybackFinished() {
                this.scene.RaisePlaybackFinished();
            }

            public void UpdateProgress(double current, double length, bool isPlaying) {
                this.scene.UpdateProgress(current, length, isPlaying);
            }
        }
        /// <summary>
        /// Length raises its own notifications through its setter, but CurrentTime is an
        /// auto-property, so its change and the derived Progress are raised explicitly at the end.
        /// ToList takes a copy so a sound's update cannot disturb the iteration if the list changes
        /// meanwhile.
        /// </summary>
        private void UpdateProgress(double currentTime, double totalTime, bool playing) {
            Length = totalTime;
            CurrentTime = currentTime;
            IsPlaying = playing;
            foreach (var sound in Sounds.ToList()) {
                sound.UpdateProgress(currentTime, totalTime);
            }
            this.RaisePropertyChanged(nameof(this.CurrentTime));
            this.RaisePropertyChanged(nameof(this.Progress));
        }

        private void RaisePlaybackFinished() {
            PlaybackFinished?.Invoke(this, EventArgs.Empty);
        }

        public delegate ObservableScene Factory();
    }
}
