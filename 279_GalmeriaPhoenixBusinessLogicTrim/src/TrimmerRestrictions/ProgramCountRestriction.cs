/*
 * Applies the restriction when the current program count satisfies EqualityOperator against the
 * configured ProgramCount.
 */
using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    [Serializable]
    public class ProgramCountRestriction : TrimmerRestriction
    {
        [XmlAttribute("EqualityOperator")]
        public ComparisonPredicate EqualityOperator { get; set; }

        [XmlAttribute("ProgramCount")]
        public int ProgramCount { get; set; }

        public override bool Applicable(RestrictionArguments arguments)
        {
            // The actual count is always the left operand: GreaterThan with ProgramCount 2 and
            // three programs gives 3 > 2, so true.
            var programCount = arguments.ProgramCount;
            switch (EqualityOperator)
            {
                case ComparisonPredicate.Equal:
                    return programCount == ProgramCount;

                case ComparisonPredicate.GreaterThan:
                    return programCount > ProgramCount;

                case ComparisonPredicate.GreaterThanOrEqualTo:
                    return programCount >= ProgramCount;

                case ComparisonPredicate.LessThan:
                    return programCount < ProgramCount;

                case ComparisonPredicate.LessThanOrEqualTo:
                    return programCount <= ProgramCount;

                case ComparisonPredicate.Unequal:
                    return programCount != ProgramCount;

                // An enum value outside the six handled cases throws rather than silently passing.
                default:
                    throw new ArgumentException("Unknown ComparisonPredicate");
            }
        }
    }
}
