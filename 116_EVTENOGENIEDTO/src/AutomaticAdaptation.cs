/*
 * Serializable automatic adaptation state: an on/off switch plus the step the sequence is
 * currently at.
 */
using System.Runtime.Serialization;

namespace EVTENO.GENIE.DTO
{
    [DataContract]
    public class AutomaticAdaptation
    {
        [DataMember]
        public bool TurnOn { get; set; }

        [DataMember]
        public AutomaticAdaptationStep CurrentStep { get; set; }
    }
}
