using System.ComponentModel;
using System.Xml.Serialization;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Model.Serialization;

namespace Syrora.SoundStudio.Model.Movements
{
    /// <summary>
    /// Model class representing a line movement.
    /// </summary>
    [XmlType("LineMovementModel", Namespace = Models.Ns)]
    [XmlRoot("lineMovement", Namespace = Models.Ns)]
    public sealed class LineMovementModel : MovementBaseModel
    {
        /// <summary>
        /// Gets or sets the <see cref="PolarPoint"/> value making up the endpoint for the line movement.
        /// </summary>
        [XmlIgnore]
        public PolarPoint EndPoint { get; set; }

        /// <summary>
        /// Gets or sets the end point as a serialized <see cref="PolarPoint"/> string (for XML serialization usage only).
        /// </summary>
        [XmlAttribute("endPoint")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string EndPointForXml
        {
            // A null EndPoint gives null, so the endPoint attribute is left out.
            get { return ModelConvert.ToString(EndPoint); }
            // Expects "angle;distance"; a blank value sets EndPoint to null and text without ";"
            // throws.
            set { EndPoint = ModelConvert.ToPolarPoint(value); }
        }
    }
}
