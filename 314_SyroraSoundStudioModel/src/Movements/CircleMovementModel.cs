namespace Syrora.SoundStudio.Model.Movements
{
    using System.Xml.Serialization;

    /// <summary>
    /// Model class representing a circle movement.
    /// </summary>
    [XmlType("CircleMovementModel", Namespace = Models.Ns)]
    [XmlRoot("circleMovement", Namespace = Models.Ns)]
    public sealed class CircleMovementModel : MovementBaseModel
    {
    }
}
