/*
 * Defines a five-level help setting, from VeryHigh at 0 to VeryLow at 4, and a personalization
 * rule that holds it. HelpRule's parameterless constructor creates a default state, its copy
 * constructor hands the source to the base class and then copies the state, and Copy goes through
 * that constructor. Rule equality and hashing depend only on the held state, not on any base-class
 * data.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic;

[DataContract]
[SessionDataContract]
[DataDictionary(Type = "Data", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
public class HelpRuleState : PersonalizationRuleState
{
    [DataMember(Order = 10)]
    [DataDictionary(ValidFrom = "20.2")]
    public PossibleStates State { get; set; }

    [XmlType("HelpRuleStatePossibleStates")]
    [DataContract]
    public enum PossibleStates
    {
        [EnumMember]
        VeryHigh = 0,

        [EnumMember]
        High = 1,

        [EnumMember]
        Moderate = 2,

        [EnumMember]
        Low = 3,

        [EnumMember]
        VeryLow = 4
    }

    public HelpRuleState Copy()
    {
        return new HelpRuleState
        {
            State = State
        };
    }

    public override int GetHashCode()
    {
        return (int)State;
    }

    public override bool Equals(object? obj)
    {
        return obj is HelpRuleState other && Equals(other);
    }

    public bool Equals(HelpRuleState other)
    {
        return State == other.State;
    }
}

[DataContract]
[SessionDataContract]
[DataDictionary(Type = "Data", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
public class HelpRule : PersonalizationRule
{
    public HelpRule()
    {
        // The default state is VeryHigh, the enum's zero value.
        Value = new HelpRuleState();
    }

    public HelpRule(HelpRule? other)
        : base(other)
    {
        // Without a source or a source state, Value stays null rather than taking the default.
        if (other is { Value: not null })
        {
            Value = other.Value.Copy();
        }
    }

    [DataMember(Order = 10)]
    [DataDictionary(ValidFrom = "20.2")]
    public HelpRuleState? Value { get; set; }

    public override PersonalizationRule Copy()
    {
        return new HelpRule(this);
    }

    public override int GetHashCode()
    {
        // A null state hashes to 0; otherwise the hash equals the state's number, for example Low
        // gives 3.
        if (Value == null)
        {
            return 0;
        }

        return Value.GetHashCode();
    }

    public override bool Equals(object? obj)
    {
        return obj is HelpRule other && Equals(other);
    }

    public bool Equals(HelpRule other)
    {
        // A null Value equals only another null Value; a set Value is compared by State through
        // HelpRuleState's typed Equals.
        if (Value == null)
        {
            return other.Value == null;
        }

        return Value.Equals(other.Value);
    }
}
