/*
 * Defines a three-level brightness state and a personalization rule that wraps it, both serialized
 * as data contracts and compared by value. The rule's copy constructor passes the source to the
 * base constructor, then copies the state through the state's own Copy, so a rule copy gets its
 * own state object. Rule equality and hashing look only at the held state, not at base-class data,
 * and two rules without a state count as equal.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic;

[DataContract]
[SessionDataContract]
[DataDictionary(Type = "Data", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
public class BrightnessRuleState : PersonalizationRuleState
{
    [DataMember(Order = 10)]
    [DataDictionary(ValidFrom = "20.2")]
    public PossibleStates State { get; set; }

    [XmlType("BrightnessRuleStatePossibleStates")]
    [DataContract]
    public enum PossibleStates
    {
        [EnumMember]
        Reduced = 0,

        [EnumMember]
        Standard = 1,

        [EnumMember]
        Increased = 2
    }

    public BrightnessRuleState Copy()
    {
        return new BrightnessRuleState
        {
            State = State,
        };
    }

    public override int GetHashCode()
    {
        return (int)State;
    }

    public override bool Equals(object? obj)
    {
        return obj is BrightnessRuleState other && Equals(other);
    }

    public bool Equals(BrightnessRuleState other)
    {
        return State == other.State;
    }
}

[DataContract]
[SessionDataContract]
[DataDictionary(Type = "Data", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
public class BrightnessRule : PersonalizationRule
{
    public BrightnessRule()
    {
        // A new rule starts with a state whose State is Reduced, the enum's zero value.
        Value = new BrightnessRuleState();
    }

    public BrightnessRule(BrightnessRule? other)
        : base(other)
    {
        // A null source, or a source whose Value is null, leaves Value null, because this
        // constructor does not create a default state.
        if (other is { Value: not null })
        {
            Value = other.Value.Copy();
        }
    }

    [DataMember(Order = 10)]
    [DataDictionary(ValidFrom = "20.2")]
    public BrightnessRuleState? Value { get; set; }

    public override PersonalizationRule Copy()
    {
        return new BrightnessRule(this);
    }

    public override int GetHashCode()
    {
        // A missing state hashes to 0; otherwise the hash is the state's number, for example
        // Increased gives 2.
        if (Value == null)
        {
            return 0;
        }

        return Value.GetHashCode();
    }

    public override bool Equals(object? obj)
    {
        return obj is BrightnessRule other && Equals(other);
    }

    public bool Equals(BrightnessRule other)
    {
        // Two rules whose Value is null are equal; otherwise the comparison goes to the state's
        // typed Equals, which compares State.
        if (Value == null)
        {
            return other.Value == null;
        }

        return Value.Equals(other.Value);
    }
}
