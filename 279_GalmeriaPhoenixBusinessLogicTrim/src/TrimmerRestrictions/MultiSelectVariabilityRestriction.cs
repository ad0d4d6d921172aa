/*
 * Restricts a setting when an instrument's variants under VariabilityName share no value with
 * VariabilityValues. It checks either one instrument, or every selected instrument when
 * ApplicableIfAnySideIsRestricted is set.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    [Serializable]
    public class MultiSelectVariabilityRestriction : TrimmerRestriction
    {
        [XmlAttribute("VariabilityName")]
        public string VariabilityName { get; set; }

        [XmlArray("VariabilityValues")]
        public string[] VariabilityValues { get; set; }
        
        [XmlAttribute("ApplicableIfAnySideIsRestricted")]
        public bool ApplicableIfAnySideIsRestricted { get; set; }


        public override bool Applicable(RestrictionArguments arguments)
        {
            // With the flag set, a single restricted instrument in the selection turns the
            // restriction on for all.
            if (ApplicableIfAnySideIsRestricted)
            {
                return arguments.InstrumentSelection.Any(hi => InstrumentIsRestricted(arguments, hi.InstrumentKey));
            }

            var instrumentKey = arguments.HIKey ?? (arguments.InstrumentSelection.Left ?? arguments.InstrumentSelection.Right).InstrumentKey;
            return InstrumentIsRestricted(arguments, instrumentKey);
        }

        /// <summary>
        /// Null variants count as restricted. Otherwise any overlap clears it: values {X, Y} and
        /// variants {Y} intersect, so the result is false.
        /// </summary>
        private bool InstrumentIsRestricted(RestrictionArguments arguments, HipcConfiguration key)
        {
            var variants = arguments.QueryVariabilityModel.GetVariants(key.ToHearingDeviceConfiguration(), VariabilityName);
            return variants == null || !variants.Intersect(VariabilityValues).Any();
        }
    }
}
