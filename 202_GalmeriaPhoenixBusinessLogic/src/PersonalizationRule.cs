/*
 * Abstract base for personalization rules, which makes each concrete rule supply its own copy,
 * equality and hash.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// The XmlInclude and KnownType lists name the same seven rule types. This lets both
    /// XmlSerializer and DataContractSerializer handle them through members typed as this base
    /// class, so a new rule type needs an entry in both lists.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    [XmlInclude(typeof(BrightnessRule))]
    [XmlInclude(typeof(HelpRule))]
    [XmlInclude(typeof(ProgramAssignmentRule))]
    [XmlInclude(typeof(SoftGainRule))]
    [XmlInclude(typeof(AssistanceRule))]
    [XmlInclude(typeof(GainRelaxRule))]
    [XmlInclude(typeof(TransientNoiseReductionRule))]
    [KnownType(typeof(BrightnessRule))]
    [KnownType(typeof(HelpRule))]
    [KnownType(typeof(ProgramAssignmentRule))]
    [KnownType(typeof(SoftGainRule))]
    [KnownType(typeof(AssistanceRule))]
    [KnownType(typeof(GainRelaxRule))]
    [KnownType(typeof(TransientNoiseReductionRule))]
    public abstract class PersonalizationRule
    {
        public abstract PersonalizationRule Copy();

        public abstract override int GetHashCode();
        public abstract override bool Equals(object obj);

        protected PersonalizationRule()
        { }

        protected PersonalizationRule(PersonalizationRule other)
        { }
    }
}
