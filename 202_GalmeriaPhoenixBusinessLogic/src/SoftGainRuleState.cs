/*
 * Wraps one PossibleStates value as the state of a soft gain rule, with a copy method and with
 * equality and hash taken from that value.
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
    public class SoftGainRuleState : PersonalizationRuleState
    {
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2")]
        public PossibleStates State { get; set; }

        public SoftGainRuleState Copy()
        {
            return new SoftGainRuleState
            {
                State = this.State
            };
        }

        public override int GetHashCode()
        {
            // The enum sets no explicit values, so the hash is its integer: 0 for Lowered, 1 for
            // Neutral and 2 for Raised.
            return (int)State;
        }

        public override bool Equals(object obj)
        {
            SoftGainRuleState state = obj as SoftGainRuleState;
            return state != null && Equals(state);
        }

        public bool Equals(SoftGainRuleState other)
        {
            return State == other.State;
        }

        /// <summary>
        /// XmlType keeps this nested enum's XML name apart from the PossibleStates enum in
        /// ProgramAssignmentRuleState.
        /// </summary>
        [DataContract]
        [XmlType("SoftGainRuleStatePossibleStates")]
        public enum PossibleStates
        {
            [EnumMember]
            Lowered,

            [EnumMember]
            Neutral,

            [EnumMember]
            Raised
        }
    }
}
