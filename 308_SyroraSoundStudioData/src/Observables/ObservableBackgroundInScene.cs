namespace Syrora.SoundStudio.Data.Observables
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Reactive.Subjects;
    using Localization;
    using Model;
    using Registration;
    using ReactiveUI;
    using Weakly;

    /// <summary>
    /// A background placed in a scene.
    /// </summary>
    [Component(Lifecycle.Transient, Ownership.External)]
    [SuppressMessage(
        "Microsoft.Design",
        "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable",
        Justification = "Subject does not free any resource in it's Dispose method.")]
    public sealed class ObservableBackgroundInScene : EditableObject, IObservableSceneSound
    {
        /// <summary>
        /// Scaling changes of at most 0.01 are ignored, so 1.005 after 1.0 keeps the old value and
        /// raises nothing.
        /// </summary>
        private const double VolumeTolerance = 0.01;

        private readonly Subject<IStatisticsImpactingProperty> changeSource =
            new Subject<IStatisticsImpactingProperty>();

        private bool isMuted;

        private double volume;

        private double volumeScaling;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableBackgroundInScene" /> class.
        /// </summary>
        /// <param name="background">The background.</param>
        /// <param name="volume">The volume.</param>
        public ObservableBackgroundInScene(ObservableBackground background, double volume = 0.5)
        {
            Background = background;
            // Registered weakly so the background does not keep this scene entry alive.
            Background.RegisterPropertyChangedWeak(this, OnBackgroundSoundPropertyChanged);
            Volume = volume;
            // VolumeScaling starts at 0, so setting it to 1 here always passes the tolerance
            // check.
            VolumeScaling = 1;
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public IEditableLocalized<string> Title => Background.Title;

        /// <summary>
        /// Muting gives 0 while keeping Volume, so unmuting restores it. For example, volume 0.5
        /// with scaling 0.8 gives 0.4.
        /// </summary>
        public double ActualVolume => !isMuted ? Volume * VolumeScaling : 0;

        public Guid SoundId => Background.Sound.Id;

        public ILocalized<string> SoundTitle => Background.Sound.Title;

        /// <summary>
        /// Gets or sets a value indicating whether audio element is muted or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is muted; otherwise, <c>false</c>.
        /// </value>
        public bool IsMuted
        {
            get
            {
                return isMuted;
            }

            set
            {
                if (isMuted == value)
                {
                    return;
                }

                this.SetPropertyWithImpactOnDirty(ref isMuted, value);
                this.RaisePropertyChanged(nameof(IsMuted));
                this.RaisePropertyChanged(nameof(ActualVolume));
                // The statistics event is named Volume but carries ActualVolume, so muting reports
                // 0.
                changeSource.OnNext(StatisticsImpactingProperty.Change(nameof(Volume), ActualVolume, GetHashCode()));
            }
        }

        /// <summary>
        /// Gets or sets the volume.
        /// </summary>
        /// <value>
        /// The volume.
        /// </value>
        public double Volume
        {
            get
            {
                return volume;
            }

            set
            {
                // Exact comparison, unlike VolumeScaling; any difference, however small, is stored
                // and reported.
                if (volume == value)
                {
                    return;
                }

                this.SetPropertyWithImpactOnDirty(ref volume, value);
                // While muted ActualVolume stays 0, so no change for it is raised.
                if (!IsMuted)
                {
                    this.RaisePropertyChanged(nameof(ActualVolume));
                }

                changeSource.OnNext(StatisticsImpactingProperty.Change(nameof(Volume), ActualVolume, GetHashCode()));
            }
        }

        /// <summary>
        /// Gets the background.
        /// </summary>
        /// <value>
        /// The background.
        /// </value>
        public ObservableBackground Background { get; }

        /// <summary>
        /// Gets the sound.
        /// </summary>
        /// <value>
        /// The sound.
        /// </value>
        public ObservableSound Sound => Background.Sound;

        /// <summary>
        /// Gets the tags.
        /// </summary>
        /// <value>
        /// The tags.
        /// </value>
        public IReactiveList<ObservableTag> Tags => Background.Sound.Tags;

        /// <summary>
        /// Gets or sets the volume scaling.
        /// </summary>
        /// <value>
        /// The volume scaling.
        /// </value>
        public double VolumeScaling
        {
            get
            {
                return volumeScaling;
            }

            set
            {
                if (Math.Abs(value - volumeScaling) <= VolumeTolerance)
                {
                    return;
                }

                // Scaling changes feed ActualVolume but raise no statistics event and do not mark
                // the object dirty.
                volumeScaling = value;
                this.RaisePropertyChanged(nameof(VolumeScaling));
                this.RaisePropertyChanged(nameof(ActualVolume));
            }
        }

        public IObservable<IStatisticsImpactingProperty> ChangeSource => changeSource;

        /// <summary>
        /// Publishes the cached values.
        /// </summary>
        public void PublishValues()
        {
            changeSource.OnNext(
                            StatisticsImpactingProperty.Change(
                                nameof(Volume),
                                ActualVolume,
                                GetHashCode()));

            changeSource.OnNext(
                            StatisticsImpactingProperty.Change(
                                nameof(ObservableSound.AudioResourceUri),
                                Sound.AudioResourceUri,
                                this.GetHashCode()));
        }

        /// <summary>
        /// Static and handed the instance as a parameter, which is what makes the weak registration
        /// possible; it keeps no strong reference to this object.
        /// </summary>
        private static void OnBackgroundSoundPropertyChanged(ObservableBackgroundInScene that, object sender, PropertyChangedEventArgs eventArgs)
        {
            switch (eventArgs.PropertyName)
            {
                case nameof(ObservableSound.AudioResourceUri):
                    // Raised as a change of Background because this object has no AudioResourceUri
                    // property of its own.
                    that.RaisePropertyChanged(nameof(Background));
                    that.changeSource.OnNext(
                        StatisticsImpactingProperty.Change(
                            nameof(that.Sound.AudioResourceUri),
                            that.Sound.AudioResourceUri,
                            that.GetHashCode()));
                    break;
                default:
                    break;
            }
        }
    }
}
