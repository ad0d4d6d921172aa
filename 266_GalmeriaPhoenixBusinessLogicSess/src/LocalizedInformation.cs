/*
 * Tags one Information string with its LocalizedInformationType and serializes both as a data
 * contract.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

[DataContract]
public class LocalizedInformation
{
    [DataMember]
    public LocalizedInformationType InformationType { get; set; }

    [DataMember]
    public string Information { get; set; }
}
