/*
 * Defines a personalization rule state holding one of two beep settings, with equality and hashing
 * based only on that setting.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic;

[DataContract]
[SessionDataContract]
public class BeepsRuleState : PersonalizationRuleState
{
    [DataMember(Order = 10)]
    public PossibleStates State { get; set; }

    [XmlType("BeepsRuleStatePossibleStates")]
    [DataContract]
    public enum PossibleStates
    {
        [EnumMember]
        OnlyJingleOn = 0,

        [EnumMember]
        AllBeepsOn = 1,
        // Names other callers use
        SpaceSD = OnlyJingleOn,
        /// <summary>
        /// Each alias reuses a declared value, so State == RCuser is true exactly when State is
        /// AllBeepsOn, and no third state exists.
        /// </summary>
        RCuser = AllBeepsOn,
        JingleBeepsOn = OnlyJingleOn
    }

    public BeepsRuleState Copy()
    {
        return new BeepsRuleState
        {
            State = State
        };
    }

    public override int GetHashCode()
    {
        // The hash is the setting's number, 0 or 1, so states that Equals treats as equal always
        // hash alike.
        return (int)State;
    }

    public override bool Equals(object? obj)
    {
        return obj is BeepsRuleState other && State == other.State;
    }
}
