/*
 * Groups localized entries for serialization: one plain shared array, an array wrapped in
 * Sideable, and an array of arrays in Sideable named for program data.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider;

[DataContract]
public class EvtenoLocalizedInformation
{
    [DataMember]
    public LocalizedEvtenoInformation[] CommonInformation { get; set; }

    [DataMember]
    public Sideable<LocalizedEvtenoInformation[]> Information { get; set; }

    [DataMember]
    public Sideable<LocalizedEvtenoInformation[][]> ProgramInformation { get; set; }
}
