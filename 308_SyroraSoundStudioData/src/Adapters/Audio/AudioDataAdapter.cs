/*
 * Converts a whole audio data model into an observable and back. It hands each device to a device
 * adapter, which in turn hands speakers to a speaker adapter. Going to the observable, devices
 * that come back null are dropped, and the current device is chosen again by matching the stored
 * selected id. Going back to the model, the selected id and title are taken from the current
 * configuration.
 */
using System.Linq;

namespace Syrora.SoundStudio.Data.Adapters.Audio
{
    using Syrora.SoundStudio.Data.Observables.Audio;
    using Syrora.SoundStudio.Model.Audio;

    internal class AudioDataAdapter
    {
        private readonly AudioDeviceConfigurationAdapter deviceAdapter;

        public AudioDataAdapter()
        {
            deviceAdapter = new AudioDeviceConfigurationAdapter();
        }

        public ObservableAudioData ModelToObservable(AudioDataModel model)
        {
            if (model == null)
            {
                return null;
            }

            var observable = new ObservableAudioData();

            foreach (AudioDeviceConfiguration device in model.Devices)
            {
                ObservableAudioDeviceConfiguration observableDevice = deviceAdapter.ModelToObservable(device);

                if (observableDevice != null) 
                    observable.Devices.Add(observableDevice);
            }

            // If no device matches the stored id, which includes a null id or a dropped device,
            // FirstOrDefault leaves CurrentConfiguration null.
            observable.CurrentConfiguration = observable.Devices.FirstOrDefault(dev => dev.AudioDeviceId == model.SelectedAudioDeviceId);
            // This is switched on only after the devices and the selection are in place.
            observable.IsTrackingChanges = true;

            return observable;
        }

        public AudioDataModel ObservableToModel(ObservableAudioData observable)
        {
            if (observable == null)
            {
                return null;
            }

            var result = new AudioDataModel
            {
                SelectedAudioDeviceId = observable.CurrentConfiguration?.AudioDeviceId,
                SelectedAudioDeviceTitle = observable.CurrentConfiguration?.AudioDeviceTitle,
            };

            deviceAdapter.ObservablesToModel(observable.Devices, result.Devices);

            return result;
        }
    }
}
