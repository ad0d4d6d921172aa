namespace Syrora.SoundStudio.Model.Audio
{
    using System.ComponentModel;
    using System.Xml.Serialization;

    /// <summary>
    /// Model class representing a Speaker in an AudioDevice.
    /// </summary>
    [XmlType("SpeakerModel", Namespace = Models.Ns)]
    [XmlRoot("speaker", Namespace = Models.Ns)]
    public sealed class SpeakerModel
    {
        /// <summary>
        /// Gets or sets the channel number of the speaker. This is the Wwise channel number used by the Output driver.
        /// </summary>
        [XmlAttribute("channelNumber")]
        public int ChannelNumber { get; set; }

        /// <summary>
        /// Gets or sets the display number of the speaker. This is the number used on the SoundStudio speaker icons.
        /// </summary>
        [XmlAttribute("displayNumber")]
        public int DisplayNumber { get; set; }

        /// <summary>
        /// Gets or sets the input distance to the speaker (pr. triangulated measurement).
        /// </summary>
        [XmlAttribute("distanceMeters")]
        public double DistanceMeters { get; set; }

        /// <summary>
        /// Gets or sets the input angle to the speaker (pr. triangulated measurement).
        /// </summary>
        [XmlAttribute("angleDegrees")]
        public double AngleDegrees { get; set; }

        /// <summary>
        /// Gets or sets the volume in dB at one meter measured in the center of the head (head center of polar coordinate axes).
        /// </summary>
        [XmlAttribute("volumeDb")]
        public double VolumeDb { get; set; }

        /// <summary>
        /// Gets or sets whether the speaker is disabled.
        /// </summary>
        [XmlAttribute("isDisabled")]
        [DefaultValue(false)]
        public bool IsDisabled { get; set; }
    }
}
