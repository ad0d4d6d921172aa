/*
 * Holds one SoftGainRuleState as a personalization rule, copying it deeply and taking equality and
 * hash from it.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.Confidential, Service = "Godzilla")]
    public class SoftGainRule : PersonalizationRule
    {
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2")]
        public SoftGainRuleState Value { get; set; }

        public SoftGainRule() : base()
        {
            // A default SoftGainRuleState has the enum's zero value, Lowered, so a new rule starts
            // as Lowered.
            Value = new SoftGainRuleState();
        }

        public SoftGainRule(SoftGainRule other) : base(other)
        {
            // With a null other, or an other whose Value is null, the copy keeps Value null rather
            // than a default state.
            if (other != null && other.Value != null)
            {
                Value = other.Value.Copy();
            }
        }

        public override PersonalizationRule Copy()
        {
            return new SoftGainRule(this);
        }

        public override int GetHashCode()
        {
            // A null Value hashes to 0, which is also the hash of a Lowered state.
            if (Value == null) return 0;

            return Value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            SoftGainRule rule = obj as SoftGainRule;
            return rule != null && Equals(rule);
        }

        public bool Equals(SoftGainRule other)
        {
            if (Value == null)
            {
                return other.Value == null;
            }
            else
            {
                return Value.Equals(other.Value);
            }            
        }
    }
}
