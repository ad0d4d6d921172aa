namespace Syrora.SoundStudio.Model.Movements
{
    using System.Xml.Serialization;

    /// <summary>
    /// MovementBaseModel holding the common ground for movements.
    /// </summary>
    public abstract class MovementBaseModel
    {
        /// <summary>
        /// Gets or sets the speed of the movement.
        /// </summary>
        [XmlAttribute("speed")]
        public int Speed { get; set; }
    }
}
