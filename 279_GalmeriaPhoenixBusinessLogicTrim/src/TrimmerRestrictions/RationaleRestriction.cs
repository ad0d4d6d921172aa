/*
 * Restricts a program setting when the program's rationale is not among RationaleValues.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    [Serializable]
    public class RationaleRestriction : TrimmerRestriction
    {
        [XmlArray("RationaleValues")]
        public string[] RationaleValues { get; set; }

        public override bool Applicable(RestrictionArguments arguments)
        {
            var side = arguments.Locator.Side;
            var programSlot = arguments.Locator.ProgramSlot;
            if (side.HasValue && programSlot.HasValue)
            {
                var programId = ProdRegsUtil.ProgramSlotToProgramId(programSlot.Value);
                // Single throws unless exactly one program setup on that side has the program id.
                var program = arguments.InstrumentSelection.Value(side.Value).Programs.ProgramSetups.Single(item => item.ProgramId.Equals(programId));
                return !this.RationaleValues.Contains(program.RationaleName);
            }
            // Unlike the template checks, a missing side or slot leaves the restriction off.
            return false;
        }
    }
}
