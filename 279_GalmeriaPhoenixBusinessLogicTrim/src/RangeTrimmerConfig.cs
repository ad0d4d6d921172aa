/*
 * Names a range trimmer's configuration and value selector, with its possible range sets and the
 * id of the default one.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

[DataContract(Namespace = "")]
public class RangeTrimmerConfig
{
    [DataMember]
    [XmlAttribute]
    public string? ConfigName { get; set; }

    [DataMember]
    [XmlAttribute]
    public string? ValueSelectorName { get; set; }

    [DataMember]
    public string? DefaultRangeValuesSetId { get; set; }

    [DataMember]
    public PossibleRangeSet[]? ValuesSet { get; set; }
}
