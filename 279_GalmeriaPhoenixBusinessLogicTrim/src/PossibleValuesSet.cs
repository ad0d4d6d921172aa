namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

/// <summary>
/// Describes a possible values set.
/// </summary>
[DataContract(Namespace = "")]
public class PossibleValuesSet
{
    /// <summary>
    /// Gets or sets the id of this set.
    /// </summary>
    [DataMember]
    [XmlAttribute]
    public string? Id { get; set; }

    /// <summary>
    /// Gets or sets the possible values.
    /// </summary>
    [DataMember]
    public string[]? Values { get; set; }
}
