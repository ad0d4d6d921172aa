/*
 * Settings for one program slot: its id, name, rationale and transition text, its CROS mode, and
 * whether speech rescue is on.
 */
using System.Runtime.Serialization;

namespace EVTENO.GENIE.DTO
{
    [DataContract]
    public class ProgramSetup
    {
        [DataMember]
        public ProgramId Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Rationale { get; set; }

        [DataMember]
        public string Transition { get; set; }

        [DataMember]
        public CrosProgramSetting CrosProgramSetting { get; set; }

        [DataMember]
        public bool TurnOnSpeechRescue { get; set; }
    }
}
