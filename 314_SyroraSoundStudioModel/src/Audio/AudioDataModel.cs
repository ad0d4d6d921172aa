namespace Syrora.SoundStudio.Model.Audio
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// Model class for AudioData.
    /// </summary>
    [XmlType("AudioDataModel", Namespace = Models.Ns)]
    [XmlRoot("audioData", Namespace = Models.Ns)]
    public sealed class AudioDataModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AudioDataModel"/> class.
        /// </summary>
        public AudioDataModel()
        {
            // Devices has no setter, and its repeated device elements are added to this list while
            // reading.
            Devices = new List<AudioDeviceConfiguration>();
        }

        /// <summary>
        /// Gets or sets the selected AudioDevice.
        /// </summary>
        [XmlAttribute("selectedAudioDeviceId")]
        public string SelectedAudioDeviceId { get; set; }

        /// <summary>
        /// Gets or sets the selected AudioDevice title.
        /// </summary>
        [XmlAttribute("selectedAudioDeviceTitle")]
        public string SelectedAudioDeviceTitle { get; set; }

        /// <summary>
        /// Gets the devices in the list.
        /// </summary>
        [XmlElement("device")]
        public List<AudioDeviceConfiguration> Devices { get; }
    }
}
