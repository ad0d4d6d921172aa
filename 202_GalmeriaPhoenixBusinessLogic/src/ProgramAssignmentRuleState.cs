/*
 * Wraps one PossibleStates value as a program assignment rule state, with a copy method and with
 * equality and hash taken directly from that value.
 */
using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.Confidential, Service = "Godzilla")]
    public class ProgramAssignmentRuleState : PersonalizationRuleState
    {
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2")]
        public PossibleStates State { get; set; }

        public ProgramAssignmentRuleState Copy()
        {
            return new ProgramAssignmentRuleState
            {
                State = this.State
            };
        }

        public override int GetHashCode()
        {
            // The enum sets no explicit values, so the hash runs from 0 for ComfortPreference up
            // to 3 for TelephonePreference, and equal states share a hash.
            return (int)State;
        }

        public override bool Equals(object obj)
        {
            ProgramAssignmentRuleState state = obj as ProgramAssignmentRuleState;
            return state != null && Equals(state);
        }

        public bool Equals(ProgramAssignmentRuleState other)
        {
            return State == other.State;
        }

        /// <summary>
        /// XmlType gives this nested enum its own XML type name, apart from SoftGainRuleState's
        /// enum, which is also called PossibleStates.
        /// </summary>
        [DataContract]
        [XmlType("ProgramAssignmentRuleStatePossibleStates")]
        public enum PossibleStates
        {
            [EnumMember]
            ComfortPreference,

            [EnumMember]
            MusicPreference,

            [EnumMember]
            SpeechInNoisePreference,

            [EnumMember]
            TelephonePreference
        }
    }
}
