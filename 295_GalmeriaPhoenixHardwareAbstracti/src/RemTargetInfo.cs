/*
 * List of target definitions, each known by its rationale name.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

using System.Runtime.Serialization;

[DataContract]
public class RemTargetInfo
{
    [DataMember]
    public TargetDefinition[] TargetDefinitions { get; set; }
}

[DataContract]
public class TargetDefinition
{
    [DataMember]
    public string RationaleName { get; set; }
}
