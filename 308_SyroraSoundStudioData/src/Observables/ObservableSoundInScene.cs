/*
 * Places one ObservableSound in a scene and keeps its edited state: starting position, movement,
 * volume, mute and title. Coordinates cannot be set from outside; UpdateCoordinates derives them
 * from the movement, the starting position and the playback time last passed to UpdateProgress.
 * Changes that affect statistics go out through the changeSource subject, each tagged with a
 * property name and this instance's hash code. PublishValues re-sends the whole current state at
 * once.
 */
namespace Syrora.SoundStudio.Data.Observables
{
    using System;
    using System.ComponentModel;
    using System.Reactive.Subjects;
    using Localization;
    using ReactiveUI;
    using Weakly;

    /// <summary>
    /// A foreground sound placed in a scene: where it starts, how it moves and how loud it plays.
    /// </summary>
    public sealed class ObservableSoundInScene : EditableObject, IObservablePositionedSceneSound, IStatisticsChangeSource, Models.ITitleModel
    {
        /// <summary>
        /// VolumeScaling changes of 0.01 or less are ignored: starting from 1, a new value of 1.005
        /// is dropped while 0.98 is applied.
        /// </summary>
        private const double VolumeTolerance = 0.01;
        /// <summary>
        /// A plain Subject keeps no past values, so a subscriber added later sees only future
        /// changes unless PublishValues is called.
        /// </summary>
        private readonly Subject<IStatisticsImpactingProperty> changeSource = new Subject<IStatisticsImpactingProperty>();
        private IEditableLocalized<string> title;
        private PolarHCPCoordinates2D startingCoordinates;
        private PolarHCPCoordinates2D coordinates;
        private ObservableMovementBase movement;
        private bool isMuted;
        private bool isSelected;
        private double volume;
        private double volumeScaling = 1;
        /// <summary>
        /// Last playback position and length from UpdateProgress; UpdateMovementSpeed and the
        /// ChangeTo methods reuse them.
        /// </summary>
        private double currentTime;
        private double totalTime;

        public ObservableSoundInScene(ObservableSound sound)
        {
            Sound = sound;
            startingCoordinates = new PolarHCPCoordinates2D(0, 0);
            coordinates = startingCoordinates;
            movement = new ObservableEmptyMovement();
            // The handler is static and receives this instance as its first argument, so the
            // subscription captures no closure over this; a null sound skips the registration.
            sound?.RegisterPropertyChangedWeak(this, OnSoundPropertyChanged);
        }

        /// <summary>
        /// A sound placed at <paramref name="distance"/> metres and <paramref name="angle"/> degrees, playing at <paramref name="volume"/>.
        /// </summary>
        public ObservableSoundInScene(ObservableSound sound, double volume, double distance, double angle)
            : this(sound)
        {
            // Fields are assigned directly, not through the setters, so construction raises no
            // property change and pushes nothing to changeSource.
            this.volume = volume;
            startingCoordinates = new PolarHCPCoordinates2D(distance, angle);
            coordinates = startingCoordinates;
            title = sound?.Title;
        }

        public ObservableSound Sound { get; }

        /// <summary>
        /// Sound may be null, as the constructors allow with ?., but SoundId, SoundTitle and Tags
        /// read through it directly and need a non-null Sound.
        /// </summary>
        public Guid SoundId => Sound.Id;

        public ILocalized<string> SoundTitle => Sound.Title;

        public IReactiveList<ObservableTag> Tags => Sound.Tags;

        public IEditableLocalized<string> Title
        {
            get { return title; }
            set { this.SetPropertyWithImpactOnDirty(ref title, value); }
        }

        public PolarHCPCoordinates2D StartingCoordinates
        {
            get { return startingCoordinates; }
            set
            {
                // No equality guard: every assignment, even of the same value, recomputes
                // Coordinates and emits a change. IsInParkingSpace uses a strictly greater test,
                // so a sound exactly on SceneRadius counts as inside the scene.
                this.SetPropertyWithImpactOnDirty(ref startingCoordinates, value);
                this.RaisePropertyChanged(nameof(IsInParkingSpace));
                UpdateCoordinates();
                changeSource.OnNext(StatisticsImpactingProperty.Change(nameof(StartingCoordinates), startingCoordinates, GetHashCode()));
            }
        }

        public PolarHCPCoordinates2D Coordinates => coordinates;

        /// <summary>
        /// A sound put outside the scene circle waits in the parking space and is not heard.
        /// </summary>
        public bool IsInParkingSpace => startingCoordinates != null && startingCoordinates.Distance > ObservableScene.SceneRadius;

        public ObservableMovementBase Movement
        {
            get { return movement; }
            set
            {
                // The new movement is stored before UpdateCoordinates runs, so the position is
                // computed with it at the current playback time.
                this.SetPropertyWithImpactOnDirty(ref movement, value);
                UpdateCoordinates();
                changeSource.OnNext(StatisticsImpactingProperty.Change(nameof(Movement), movement, GetHashCode()));
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            // Selection uses plain RaiseAndSetIfChanged: it skips the dirty-aware helper and sends
            // nothing to changeSource.
            set { this.RaiseAndSetIfChanged(ref isSelected, value); }
        }

        public bool IsMuted
        {
            get { return isMuted; }
            set
            {
                if (isMuted == value)
                {
                    return;
                }

                this.SetPropertyWithImpactOnDirty(ref isMuted, value);
                this.RaisePropertyChanged(nameof(ActualVolume));
                // Muting is published under the Volume name with ActualVolume as the value, so
                // statistics see a mute as the volume dropping to 0.
                changeSource.OnNext(StatisticsImpactingProperty.Change(nameof(Volume), ActualVolume, GetHashCode()));
            }
        }

        public double Volume
        {
            get { return volume; }
            set
            {
                if (volume == value)
                {
                    return;
                }

                this.SetPropertyWithImpactOnDirty(ref volume, value);
                this.RaisePropertyChanged(nameof(ActualVolume));
                changeSource.OnNext(StatisticsImpactingProperty.Change(nameof(Volume), ActualVolume, GetHashCode()));
            }
        }

        public double VolumeScaling
        {
            get { return volumeScaling; }
            set
            {
                // Scaling bypasses SetPropertyWithImpactOnDirty and changeSource; only the two
                // property-change notifications go out.
                if (Math.Abs(value - volumeScaling) <= VolumeTolerance)
                {
                    return;
                }

                volumeScaling = value;
                this.RaisePropertyChanged(nameof(VolumeScaling));
                this.RaisePropertyChanged(nameof(ActualVolume));
            }
        }

        /// <summary>
        /// Example: Volume 0.8 with VolumeScaling 0.5 gives 0.4; when muted the result is 0
        /// whatever the other two are.
        /// </summary>
        public double ActualVolume => !isMuted ? Volume * VolumeScaling : 0;

        public IObservable<IStatisticsImpactingProperty> ChangeSource => changeSource;

        /// <summary>
        /// Sends four values in a fixed order: volume, starting position, movement, then audio
        /// resource, which needs a non-null Sound.
        /// </summary>
        public void PublishValues()
        {
            changeSource.OnNext(StatisticsImpactingProperty.Change(nameof(Volume), ActualVolume, GetHashCode()));
            changeSource.OnNext(StatisticsImpactingProperty.Change(nameof(StartingCoordinates), StartingCoordinates, GetHashCode()));
            changeSource.OnNext(StatisticsImpactingProperty.Change(nameof(Movement), Movement, GetHashCode()));
            changeSource.OnNext(StatisticsImpactingProperty.Change(nameof(ObservableSound.AudioResourceUri), Sound.AudioResourceUri, GetHashCode()));
        }

        /// <summary>
        /// Moves the sound along its movement to the given playback time.
        /// </summary>
        public void UpdateProgress(double current, double length)
        {
            currentTime = current;
            totalTime = length;
            UpdateCoordinates();
        }

        /// <summary>
        /// Puts the sound where the user dropped it; it starts from there from now on.
        /// </summary>
        public void ManuallyUpdateCoordinates(BaseCoordinates2D value)
        {
            // Goes through the StartingCoordinates setter, so the drop position is dirty-tracked
            // and published, and it becomes the origin the movement starts from.
            StartingCoordinates = new PolarHCPCoordinates2D(value);
        }

        public void UpdateMovementSpeed(int newSpeed)
        {
            // Changes the speed on the existing movement object without calling the Movement
            // setter, so only Coordinates may change and nothing is sent to changeSource.
            movement?.UpdateMovementSpeed(newSpeed, currentTime, totalTime);
            UpdateCoordinates();
        }

        public void ChangeToCircleMovement(int speed)
        {
            var circle = new ObservableCircleMovement { Speed = speed };
            // Prepared against the current playback position before it is assigned, so the
            // setter's UpdateCoordinates already uses it.
            circle.CalculateOffset(0, speed, currentTime, totalTime);
            Movement = circle;
        }

        public void ChangeToLineMovement(int speed, PolarHCPCoordinates2D startCoordinates, PolarHCPCoordinates2D endCoordinates)
        {
            // A null start falls back to StartingCoordinates, and a null end falls back to that
            // start, giving a line that begins and ends at one point.
            var start = startCoordinates ?? StartingCoordinates;
            var line = new ObservableLineMovement(start) { Speed = speed, EndCoordinates = endCoordinates ?? start };
            line.CalculateOffset(0, speed, currentTime, totalTime);
            Movement = line;
        }

        public void ChangeToEmptyMovement()
        {
            Movement = new ObservableEmptyMovement();
        }

        public ObservableSoundInScene CloneDeep()
        {
            // The initializer sets private fields directly. Sound, title and the coordinate
            // objects are shared with the original, isSelected stays false, and the clone gets its
            // own changeSource with no subscribers.
            var clone = new ObservableSoundInScene(Sound)
            {
                title = title,
                startingCoordinates = startingCoordinates,
                coordinates = coordinates,
                volume = volume,
                isMuted = isMuted,
                volumeScaling = volumeScaling,
                currentTime = currentTime,
                totalTime = totalTime,
            };
            // The movement is cloned rather than shared.
            clone.movement = movement?.Clone();
            return clone;
        }

        private void UpdateCoordinates()
        {
            // Reference comparison: a movement returning a new but equal coordinates object still
            // raises Coordinates, while returning the same instance raises nothing.
            var location = movement?.CalculateLocation(startingCoordinates, currentTime, totalTime) ?? startingCoordinates;
            if (ReferenceEquals(location, coordinates))
            {
                return;
            }

            coordinates = location;
            this.RaisePropertyChanged(nameof(Coordinates));
        }

        private static void OnSoundPropertyChanged(ObservableSoundInScene that, object sender, PropertyChangedEventArgs eventArgs)
        {
            // Only an audio resource change is handled. Sound stays the same reference, so raising
            // it tells listeners to read it again, and the new resource is published.
            if (eventArgs.PropertyName == nameof(ObservableSound.AudioResourceUri))
            {
                that.RaisePropertyChanged(nameof(Sound));
                that.changeSource.OnNext(
                    StatisticsImpactingProperty.Change(nameof(ObservableSound.AudioResourceUri), that.Sound.AudioResourceUri, that.GetHashCode()));
            }
        }
    }
}
