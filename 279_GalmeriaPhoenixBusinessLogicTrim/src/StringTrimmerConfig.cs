/*
 * Serializable settings for one string trimmer: the config name and value selector name as XML
 * attributes, plus an optional default string values set id, possible value sets and metadata
 * mappings.
 */
#nullable enable

using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

[DataContract(Namespace = "")]
public class StringTrimmerConfig
{
    [DataMember]
    [XmlAttribute]
    public string ConfigName { get; set; } = null!;

    [DataMember]
    [XmlAttribute]
    public string ValueSelectorName { get; set; } = null!;

    [DataMember]
    public string? DefaultStringValuesSetId { get; set; }

    [DataMember]
    public PossibleValuesSet[]? ValuesSet { get; set; }

    [DataMember]
    public Config.MetaDataMapping[]? MetaDataMappings { get; set; }
}
