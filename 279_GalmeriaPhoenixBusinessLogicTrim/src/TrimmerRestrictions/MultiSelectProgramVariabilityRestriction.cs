/*
 * Restricts a setting unless a program's variability offers every listed value. It takes the
 * program from Program or from the locator's slot, reads that program's template on the locator's
 * side, and checks each required value against the variants under VariabilityName.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    [Serializable]
    public class MultiSelectProgramVariabilityRestriction : TrimmerRestriction
    {
        [XmlAttribute("VariabilityName")]

        public string VariabilityName { get; set; }

        [XmlAttribute("Program")]

        public string Program { get; set; }

        [XmlArray("VariabilityValues")]

        public string[] VariabilityValues { get; set; }

        public override bool Applicable(RestrictionArguments arguments)
        {
            // An empty Program falls back to the locator's program slot. A non-empty one must name
            // a ProgramId member, because Enum.Parse throws otherwise.
            ProgramId? programId = string.IsNullOrEmpty(Program) ? (
                arguments.Locator.ProgramSlot.HasValue ?
                    (ProgramId?)ProdRegsUtil.ProgramSlotToProgramId(arguments.Locator.ProgramSlot.Value) :
                    (ProgramId?)null) :
                    (ProgramId)Enum.Parse(typeof(ProgramId), Program);

            if (programId.HasValue)
            {
                // HIKey is used when set; otherwise the key of whichever side is present, Left
                // first.
                var instrumentKey = arguments.HIKey ?? (arguments.InstrumentSelection.Left ?? arguments.InstrumentSelection.Right).InstrumentKey;
                var programTemplate = arguments.InstrumentSelection.Value(arguments.Locator.Side.Value).Programs[programId.Value].ProgramTemplate;
                var variants = arguments.QueryVariabilityModel.GetVariants(instrumentKey.ToHearingDeviceConfiguration(), programTemplate, VariabilityName);

                // One missing value is enough: with values {A, B} and variants {A, C}, B is absent
                // and the result is true. An empty list gives false.
                foreach (var variabilityValue in VariabilityValues)
                {
                    if (!variants.Contains(variabilityValue))
                    {
                        return true;
                    }
                }

                return false;
            }

            // No program can be resolved, so the restriction stays on.
            return true;
        }
    }
}
