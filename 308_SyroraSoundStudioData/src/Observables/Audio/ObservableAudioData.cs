using System;
using ReactiveUI;

namespace Syrora.SoundStudio.Data.Observables.Audio
{
    /// <summary>
    /// The known audio devices and the one in use.
    /// </summary>
    public sealed class ObservableAudioData : EditableObject
    {
        /// <summary>
        /// The id of the calibration noise among the preset sounds of the core content package.
        /// </summary>
        public static readonly Guid CalibrationSoundId = new Guid("5c0a11b7-0000-4000-8000-000000000001");

        /// <summary>
        /// The id of the jingle that identifies a speaker, among the preset sounds of the core content package.
        /// </summary>
        public static readonly Guid CalibrationJingleId = new Guid("5c0a11b7-0000-4000-8000-000000000002");

        private ObservableAudioDeviceConfiguration currentConfiguration;

        public ObservableAudioData()
        {
            Devices = new ReactiveList<ObservableAudioDeviceConfiguration>();
            TrackCollection(Devices);
        }

        public IReactiveList<ObservableAudioDeviceConfiguration> Devices { get; }

        public ObservableAudioDeviceConfiguration CurrentConfiguration
        {
            get { return currentConfiguration; }
            set { this.SetPropertyWithImpactOnDirty(ref currentConfiguration, value); }
        }
    }
}
