/*
 * Holds one localized string, tagged with the kind of information it carries.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider;

[DataContract]
public class LocalizedEvtenoInformation
{
    [DataMember]
    public LocalizedEvtenoInformationType InformationType { get; set; }

    [DataMember]
    public string Information { get; set; }
}
