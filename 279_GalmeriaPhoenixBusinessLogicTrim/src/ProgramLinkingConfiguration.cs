/*
 * Groups the linking states that apply to one linking type read from configuration.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

[DataContract]
public class ProgramLinkingConfiguration
{
    [DataMember]
    public ProgramLinkingState[]? LinkingStates { get; set; }

    [DataMember]
    [XmlAttribute]
    public string? LinkingType { get; set; }
}
