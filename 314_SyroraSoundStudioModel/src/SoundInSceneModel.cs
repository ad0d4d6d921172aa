namespace Syrora.SoundStudio.Model
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using Movements;
    using Resources;

    /// <summary>
    /// Model class representing a sound in a scene sound.
    /// </summary>
    [XmlType("SoundInSceneModel", Namespace = Models.Ns)]
    [XmlRoot("soundInScene", Namespace = Models.Ns)]
    public sealed class SoundInSceneModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SoundInSceneModel" /> class.
        /// </summary>
        public SoundInSceneModel()
        {
            // Created here because the property has no setter and deserialization fills it in
            // place.
            Resources = new List<ResourceModel>();
        }

        /// <summary>
        /// Gets the resources.
        /// </summary>
        [XmlArray("resources", Namespace = Models.ResourcesNs)]
        [XmlArrayItem("resource", Namespace = Models.ResourcesNs)]
        public List<ResourceModel> Resources { get; }

        /// <summary>
        /// Gets the id of the sound.
        /// The id is a <see cref="Guid" /> value.
        /// </summary>
        [XmlAttribute("refId")]
        public Guid RefId { get; set; }

        /// <summary>
        /// Title of the referenced sound.
        /// </summary>
        [XmlAttribute("refTitle")]
        public string RefTitle { get; set; }

        /// <summary>
        /// Title of this placement in the scene, separate from the referenced sound's title.
        /// </summary>
        [XmlAttribute("title")]
        public string Title { get; set; }

        /// <summary>
        /// Playback volume of this sound within the scene.
        /// </summary>
        [XmlAttribute("volume")]
        public double Volume { get; set; }

        /// <summary>
        /// false is omitted on write and assumed when the attribute is missing.
        /// </summary>
        [XmlAttribute("isMuted")]
        [DefaultValue(false)]
        public bool IsMuted { get; set; }

        /// <summary>
        /// Position of the sound in the scene as a polar angle in degrees.
        /// </summary>
        [XmlAttribute("angle")]
        public double AngleDegrees { get; set; }

        /// <summary>
        /// Position of the sound in the scene as a distance in meters from the listener.
        /// </summary>
        [XmlAttribute("distance")]
        public double DistanceMeters { get; set; }

        /// <summary>
        /// Gets or sets the movement, or null to indicate no movement.
        /// </summary>
        [XmlElement("lineMovement", typeof(LineMovementModel))]
        [XmlElement("circleMovement", typeof(CircleMovementModel))]
        public MovementBaseModel Movement { get; set; }
    }
}
