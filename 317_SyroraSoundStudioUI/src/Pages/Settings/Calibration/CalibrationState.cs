/*
 * Collects the choices made during speaker calibration. ToConfiguration copies the device's id and
 * name and the calibration kind into a new device configuration, stamped with the current local
 * time. It then appends the speakers. Device and Speakers must be set before the call, and
 * NumberOfSpeakers and FaceDirectionUp are not copied.
 */
using System;
using System.Collections.Generic;
using Syrora.SoundStudio.Data.Observables.Audio;
using Syrora.SoundStudio.Model;
using Syrora.SoundStudio.Player;

namespace Syrora.SoundStudio.UI.Pages.Settings.Calibration
{
    public class CalibrationState
    {
        public IAudioDevice Device { get; set; }

        public int NumberOfSpeakers { get; set; }

        public bool? FaceDirectionUp { get; set; }

        public SpeakerCalibrationKind CalibrationKind { get; set; }

        public IList<ObservableSpeaker> Speakers { get; set; }

        public ObservableAudioDeviceConfiguration ToConfiguration()
        {
            var cfg = new ObservableAudioDeviceConfiguration
            {
                AudioDeviceId = Device.DeviceId,
                AudioDeviceTitle = Device.DeviceName,
                CalibrationDate = DateTime.Now,
                CalibrationKind = CalibrationKind
            };
            // The list's items are appended to the configuration's own Speakers collection rather
            // than replacing it.
            cfg.Speakers.AddRange(Speakers);
            return cfg;
        }
    }
}
