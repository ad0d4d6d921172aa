/*
 * Compares the number of possible values with a configured Limit. One subclass reports the result
 * as read-only and the other as empty.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    [Serializable]
    public abstract class PossibleValuesNumberRestriction : TrimmerRestriction
    {
        [XmlAttribute("Limit")]
        public int Limit { get; set; }

        /// <summary>
        /// At or below Limit counts as restricted: with Limit 1, one value or none gives true, and
        /// two give false.
        /// </summary>
        protected bool IsRestricted(RestrictionArguments arguments)
        {
            return arguments.PossibleValues.Count() <= Limit;
        }
    }

    public class PossibleValuesNumberIsReadOnlyRestriction : PossibleValuesNumberRestriction
    {
        public override bool IsReadOnly(RestrictionArguments arguments)
        {
            return IsRestricted(arguments);
        }
    }
    public class PossibleValuesNumberIsEmptyRestriction : PossibleValuesNumberRestriction
    {
        public override bool IsEmpty(RestrictionArguments arguments)
        {
            return IsRestricted(arguments);
        }
    }
}
