/*
 * Maps one audio device configuration between its model and observable forms. Id, title,
 * calibration date and calibration kind are copied field by field, and the speaker list is handed
 * to a speaker adapter. The list method rebuilds a target model list from observables in the same
 * order.
 */
using Syrora.SoundStudio.Data.Observables.Audio;
using Syrora.SoundStudio.Model.Audio;

namespace Syrora.SoundStudio.Data.Adapters.Audio
{
    internal sealed class AudioDeviceConfigurationAdapter
    {
        private readonly SpeakerAdapter speakerAdapter;

        public AudioDeviceConfigurationAdapter()
        {
            speakerAdapter = new SpeakerAdapter();
        }

        public ObservableAudioDeviceConfiguration ModelToObservable(AudioDeviceConfiguration device)
        {
            // A device with no id yields null, and AudioDataAdapter then leaves it out of the
            // observable device list. The reverse direction makes no such id check.
            if (device?.AudioDeviceId == null)
            {
                return null;
            }

            var res = new ObservableAudioDeviceConfiguration
            {
                AudioDeviceId = device.AudioDeviceId,
                AudioDeviceTitle = device.AudioDeviceTitle,
                CalibrationDate = device.CalibrationDate,
                CalibrationKind = device.SpeakerCalibrationKind
            };

            speakerAdapter.ModelsToObservable(device.Speakers, res.Speakers);

            return res;
        }

        public AudioDeviceConfiguration ObservableToModel(ObservableAudioDeviceConfiguration device)
        {
            if (device == null)
            {
                return null;
            }

            var res = new AudioDeviceConfiguration
            {
                AudioDeviceId = device.AudioDeviceId,
                AudioDeviceTitle = device.AudioDeviceTitle,
                CalibrationDate = device.CalibrationDate,
                SpeakerCalibrationKind = device.CalibrationKind
            };

            speakerAdapter.ObservablesToModel(device.Speakers, res.Speakers);
            return res;
        }

        /// <summary>
        /// The target is cleared first, so its old items are discarded and the result follows the
        /// source order. A null entry in the source becomes a null entry in the target, because
        /// ObservableToModel returns null for it instead of skipping it.
        /// </summary>
        public void ObservablesToModel(System.Collections.Generic.IList<ObservableAudioDeviceConfiguration> fromDevices, System.Collections.Generic.IList<AudioDeviceConfiguration> toDevices)
        {
            toDevices.Clear();
            foreach (ObservableAudioDeviceConfiguration observableDevice in fromDevices)
            {
                toDevices.Add(ObservableToModel(observableDevice));
            }
        }

    }
}
