using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.PreferenceManager
{
    /// <summary>
    /// Holds one help level; PediatricGenerationDependentData.DirectionalityLevel reuses this enum.
    /// </summary>
    [DataContract]
    public class HelpRuleState
    {
        /// <summary>
        /// The XmlType name keeps XmlSerializer from clashing with the other nested PossibleStates
        /// enums.
        /// </summary>
        [XmlType("HelpRuleStatePossibleStates")]
        public enum PossibleStates { VeryHigh, High, Moderate, Low, VeryLow }; //Don't touch order, numbering is important.

        [DataMember(Order = 10)]
        public PossibleStates State { get; set; }

        /// <summary>
        ///  Creates a deep copy.
        /// </summary>
        public HelpRuleState Copy()
        {
            HelpRuleState ret = new HelpRuleState();
            ret.State = State;
            return ret;
        }

        public override int GetHashCode()
        {
            // VeryHigh hashes to 0 and VeryLow to 4, following declaration order.
            return (int)State;
        }

        public override bool Equals(object obj)
        {
            HelpRuleState r = obj as HelpRuleState;
            return (r != null) && Equals(r);
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        public bool Equals(HelpRuleState other)
        {
            return State == other.State;
        }
    }
}
