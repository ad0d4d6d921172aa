/*
 * Defines a personalization rule state with three directionality settings, compared and hashed by
 * the setting's numeric value.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic;

[DataContract]
[SessionDataContract]
public class DirectionalityRuleState : PersonalizationRuleState
{
    [DataMember(Order = 10)]
    public PossibleStates State { get; set; }

    [XmlType("DirectionalityRuleStatePossibleStates")]
    [DataContract]
    public enum PossibleStates
    {
        [EnumMember]
        OpenAutomatic = 0,

        [EnumMember]
        FullDirectional = 1,

        [EnumMember]
        PinnaOmni = 2,
        // Names other callers use
        DirectionalAdapt = OpenAutomatic,
        Directional = FullDirectional,
        Omni = PinnaOmni,
        // Names callers use
        NoRestrictions = OpenAutomatic,
    }

    public DirectionalityRuleState Copy()
    {
        return new DirectionalityRuleState
        {
            State = State,
        };
    }

    public override int GetHashCode()
    {
        // The hash is the setting's number, 0 to 2, which keeps it consistent with Equals.
        return (int)State;
    }

    public override bool Equals(object? obj)
    {
        return obj is DirectionalityRuleState other && State == other.State;
    }
}
