namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

/// <summary>
/// Describes a possible range/value set and start end value.
/// </summary>
[DataContract(Namespace = "")]
public class PossibleRangeSet
{
    /// <summary>
    /// Gets or sets the id of this set.
    /// </summary>
    [DataMember]
    [XmlAttribute]
    public string? Id { get; set; }

    /// <summary>
    /// Gets or sets the start value of the range.
    /// </summary>
    [DataMember]
    [XmlAttribute]
    public int StartValue { get; set; }

    /// <summary>
    /// Gets or sets the end value of the range.
    /// </summary>
    [DataMember]
    [XmlAttribute]
    public int EndValue { get; set; }
}
