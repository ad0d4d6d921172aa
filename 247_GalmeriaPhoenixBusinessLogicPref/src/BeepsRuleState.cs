using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.PreferenceManager
{
    /// <summary>
    /// Holds one beep setting; the enum is also used directly by PediatricAgeGroup.Beeps, so
    /// renaming or reordering members changes both contracts.
    /// </summary>
    [DataContract]
    public class BeepsRuleState
    {
        /// <summary>
        /// The XmlType name keeps XmlSerializer from clashing with the other nested PossibleStates
        /// enums, which share a type name.
        /// </summary>
        [XmlType("BeepsRuleStatePossibleStates")]
        public enum PossibleStates
        {
            OnlyJingleOn,
            AllBeepsOn,
            // Names other callers use
            SpaceSD = OnlyJingleOn,
            RCuser = AllBeepsOn,
            JingleBeepsOn = OnlyJingleOn // as 202's BeepsRuleState names it (179 BeepsTypeConverter)
        };

        [DataMember(Order = 10)]
        public PossibleStates State { get; set; }

        /// <summary>
        ///  Creates a deep copy.
        /// </summary>
        public BeepsRuleState Copy()
        {
            BeepsRuleState ret = new BeepsRuleState();
            ret.State = State;
            return ret;
        }

        public override int GetHashCode()
        {
            // The enum value is a valid hash because equality compares only State.
            return (int) State;
        }

        public override bool Equals(object obj)
        {
            BeepsRuleState r = obj as BeepsRuleState;
            return (r != null) && Equals(r);
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        public bool Equals(BeepsRuleState other)
        {
            return State == other.State;
        }
    }
}
