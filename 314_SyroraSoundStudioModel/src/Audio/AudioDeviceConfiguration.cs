namespace Syrora.SoundStudio.Model.Audio
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// Model class representing an AudioDevice.
    /// </summary>
    [XmlType("AudioDeviceConfiguration", Namespace = Models.Ns)]
    [XmlRoot("audioDeviceConfiguration", Namespace = Models.Ns)]
    public sealed class AudioDeviceConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AudioDeviceConfiguration"/> class.
        /// </summary>
        public AudioDeviceConfiguration()
        {
            // Speakers has no setter, so it is created here for deserialization to fill.
            Speakers = new List<SpeakerModel>();
        }

        /// <summary>
        /// Gets or sets the audio device id. The one used by wwise.
        /// </summary>
        [XmlAttribute("audioDeviceId")]
        public string AudioDeviceId { get; set; }

        /// <summary>
        /// Gets or sets the audio device title.
        /// </summary>
        [XmlAttribute("audioDeviceTitle")]
        public string AudioDeviceTitle { get; set; }

        /// <summary>
        /// Gets or sets the date of the calibration.
        /// </summary>
        [XmlAttribute("calibrationDate")]
        public DateTime CalibrationDate { get; set; }

        /// <summary>
        /// Gets or sets the type of speaker calibration.
        /// </summary>
        [XmlAttribute("speakerCalibrationKind")]
        public SpeakerCalibrationKind SpeakerCalibrationKind { get; set; }

        /// <summary>
        /// Gets the speakers.
        /// </summary>
        [XmlElement("speaker")]
        public List<SpeakerModel> Speakers { get; }
    }
}
