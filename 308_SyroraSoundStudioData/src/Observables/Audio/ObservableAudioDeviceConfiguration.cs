/*
 * Holds one audio device's id, title, calibration date and kind, and its list of speakers. Each
 * change goes through SetPropertyWithImpactOnDirty.
 */
using System;
using ReactiveUI;
using Syrora.SoundStudio.Model;

namespace Syrora.SoundStudio.Data.Observables.Audio
{
    /// <summary>
    /// The speaker setup and calibration of one audio device.
    /// </summary>
    public sealed class ObservableAudioDeviceConfiguration : EditableObject
    {
        private string audioDeviceId;
        private string audioDeviceTitle;
        /// <summary>
        /// calibrationDate keeps DateTime's default value until one is set.
        /// </summary>
        private DateTime calibrationDate;
        private SpeakerCalibrationKind calibrationKind;

        public ObservableAudioDeviceConfiguration()
        {
            // The speaker list is created once and handed to TrackCollection before any speaker is
            // added. The property has no setter, so the same list is kept for the object's whole
            // life.
            Speakers = new ReactiveList<ObservableSpeaker>();
            TrackCollection(Speakers);
        }

        public IReactiveList<ObservableSpeaker> Speakers { get; }

        public string AudioDeviceId
        {
            get { return audioDeviceId; }
            set { this.SetPropertyWithImpactOnDirty(ref audioDeviceId, value); }
        }

        public string AudioDeviceTitle
        {
            get { return audioDeviceTitle; }
            set { this.SetPropertyWithImpactOnDirty(ref audioDeviceTitle, value); }
        }

        public DateTime CalibrationDate
        {
            get { return calibrationDate; }
            set { this.SetPropertyWithImpactOnDirty(ref calibrationDate, value); }
        }

        public SpeakerCalibrationKind CalibrationKind
        {
            get { return calibrationKind; }
            set { this.SetPropertyWithImpactOnDirty(ref calibrationKind, value); }
        }
    }
}
