using ReactiveUI;

namespace Syrora.SoundStudio.Data.Observables.Audio
{
    /// <summary>
    /// The known audio devices and the one in use.
    /// </summary>
    public sealed class ObservableAudioData : EditableObject
    {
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
