/*
 * Wraps a single GainRelaxRuleState as a personalization rule, and takes its copy, equality and
 * hash from that State alone.
 */
using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.Confidential, Service = "Godzilla")]
    public class GainRelaxRule : PersonalizationRule
    {
          [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public GainRelaxRuleState State { get; set; }

        public override PersonalizationRule Copy()
        {
            // The copy gets the same State value. No copy method is called on the state.
            return new GainRelaxRule { State = State };
        }

        public override bool Equals(object obj)
        {
            // Since obj is typed object, the first == is a reference check. Otherwise the rule
            // matches another GainRelaxRule whose State compares equal under ==.
            return this == obj ||  obj is GainRelaxRule rule && State == rule.State;
        }

        public override int GetHashCode()
        {
            // The unchecked product is a fixed constant, so only State's hash makes rules differ.
            return unchecked(1126070060 * -1521134295) + State.GetHashCode();
        }
    }
}
