/*
 * Restricts a setting when a program's variability under VariabilityName has no more variants than
 * ProgramVariabilityCount.
 */
using System;
using System.Xml.Serialization;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    [Serializable]
    public class ProgramVariabilityCountRestriction : TrimmerRestriction
    {
        [XmlAttribute("VariabilityName")]

        public string VariabilityName { get; set; }

        [XmlAttribute("ProgramVariabilityCount")]

        public int ProgramVariabilityCount { get; set; }

        public override bool Applicable(RestrictionArguments arguments)
        {
            if (arguments.Locator.ProgramSlot.HasValue)
            {
                // Slot, side and HIKey are all needed to find the template. If any is missing, the
                // restriction stays on.
                if (arguments.Locator.Side.HasValue && arguments.HIKey != null)
                {
                    var programId = ProdRegsUtil.ProgramSlotToProgramId(arguments.Locator.ProgramSlot.Value);
                    var programTemplate = arguments.InstrumentSelection.Value(arguments.Locator.Side.Value).Programs[programId].ProgramTemplate;
                    var variants = arguments.QueryVariabilityModel.GetVariants(arguments.HIKey.ToHearingDeviceConfiguration(), programTemplate, VariabilityName);
                    // With a count of 1, a single variant gives true and two variants give false.
                    return variants.Length <= ProgramVariabilityCount;
                }
            }
            return true;
        }
    }
}
