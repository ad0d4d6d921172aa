/*
 * Root serializable trimmer engine configuration: an optional trimmer spec repository written as
 * the TrimmerSpecRepository element, program linking configurations and read-only trimmer rules.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

[DataContract(Namespace = "")]
public class TrimmerEngineConfiguration
{
    [DataMember]
    [XmlElement("TrimmerSpecRepository")]
    public TrimmerSpecRepository? TrimmersRepository { get; set; }

    [DataMember]
    public ProgramLinkingConfiguration[]? ProgramLinkingConfigurations { get; set; }

    [DataMember]
    public ReadOnlyTrimmerRules? ReadOnlyTrimmerRules { get; set; }
}
