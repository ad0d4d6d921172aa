/*
 * Holds a single directionality setting and makes copying, equality and hashing all depend on that
 * one State value, so two instances with the same state can stand in for each other.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.PreferenceManager
{
    [DataContract]
    public class DirectionalityRuleState
    {
        [XmlType("DirectionalityRuleStatePossibleStates")]
        public enum PossibleStates
        {
            OpenAutomatic,
            FullDirectional,
            PinnaOmni,
            // Names other callers use
            DirectionalAdapt = OpenAutomatic,
            Directional = FullDirectional,
            Omni = PinnaOmni
        };

        /// <summary>
        /// Order 10 fixes where this member falls in the serialized data contract's member order.
        /// </summary>
        [DataMember(Order = 10)]
        public PossibleStates State { get; set; }

        /// <summary>
        ///  Creates a deep copy.
        /// </summary>
        public DirectionalityRuleState Copy()
        {
            DirectionalityRuleState ret = new DirectionalityRuleState();
            ret.State = State;
            return ret;
        }

        public override int GetHashCode()
        {
            return (int)State;
        }

        public override bool Equals(object obj)
        {
            DirectionalityRuleState r = obj as DirectionalityRuleState;
            return (r != null) && Equals(r);
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        public bool Equals(DirectionalityRuleState other)
        {
            return State == other.State;
        }
    }
}
