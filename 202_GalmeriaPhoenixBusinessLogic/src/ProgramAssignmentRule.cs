/*
 * Holds a set of program assignment states as one personalization rule, with deep copying and with
 * equality that ignores the order of the states.
 */
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.Confidential, Service = "Godzilla")]
    public class ProgramAssignmentRule : PersonalizationRule
    {
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2")]
        public ProgramAssignmentRuleState[] Values { get; set; }

        public ProgramAssignmentRule() : base()
        {
            Values = new ProgramAssignmentRuleState[0];
        }

        public ProgramAssignmentRule(ProgramAssignmentRule other) : base(other)
        {
            // When other or its Values is null, Values stays null here rather than becoming an
            // empty array. Null entries are copied as null, and every other entry is copied
            // through its own Copy.
            if (other != null && other.Values != null && other.Values.Length >= 0)
            {
                Values = new ProgramAssignmentRuleState[other.Values.Length];

                for (int i = 0; i < other.Values.Length; i++)
                {
                    Values[i] = other.Values[i] != null ? other.Values[i].Copy() : null;
                }
            }
        }

        public override PersonalizationRule Copy()
        {
            return new ProgramAssignmentRule(this);
        }

        public override int GetHashCode()
        {
            // Hash is the number of states, which equal rules always share regardless of order.
            return Values == null ? 0 : Values.Length;
        }

        public override bool Equals(object obj)
        {
            ProgramAssignmentRule rule = obj as ProgramAssignmentRule;
            return rule != null && Equals(rule);
        }

        public bool Equals(ProgramAssignmentRule other)
        {
            if (Values == null)
            {
                return other.Values == null;
            }

            if (other.Values == null)
            {
                return false;
            }

            // Equal lengths plus each state being found in the other array make order irrelevant.
            // Duplicates are not counted: MusicPreference, MusicPreference, TelephonePreference
            // equals MusicPreference, TelephonePreference, TelephonePreference, because both have
            // length 3 and each state appears in the other.
            return Values.Length == other.Values.Length &&
                    Values.All(p => other.Values.Any(q => p.Equals(q))) && 
                    other.Values.All(r => Values.Any(s => r.Equals(s)));
        }
    }
}
