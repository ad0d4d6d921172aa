/*
 * Makes a setting read-only when a string product register at Locator equals Value. The program
 * and side missing from Locator are filled in from the trimmer locator, and the result is
 * invalidated whenever that register changes.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    [Serializable]
    public class ReadOnlyStringProdRegRestriction : TrimmerRestriction
    {
        public override string[] InvalidateWhenProdRegsChanges
        {
            get { return new string[] { Locator }; }
        }

        [XmlAttribute("Locator")]
        public string Locator { get; set; }

        [XmlAttribute("Value")]
        public string Value { get; set; }

        public override bool IsReadOnly(RestrictionArguments arguments)
        {
            // Sometimes the restriction is not bound to a HiProdRegsLocator with a valid Program or side :(
            var locator = HiProdRegsLocator.Parse(Locator);
            // Locator is reparsed on every call. Each clone below only fills a part that the
            // parsed locator lacks, so explicit parts are kept.
            var trimmerLocator = arguments.Locator;

            if (!locator.ProgramId.HasValue && trimmerLocator.ProgramSlot.HasValue)
            {
                locator = locator.CloneWithProgram(ProdRegsUtil.ProgramSlotToProgramId(trimmerLocator.ProgramSlot.Value));
            }

            if (!locator.Side.HasValue && trimmerLocator.Side.HasValue)
            {
                locator = locator.CloneWithSide(trimmerLocator.Side.Value);
            }

            // An instrument-scoped locator still without a side is checked on each side, and a
            // match on any one side makes it read-only. Missing or non-string registers are
            // dropped by OfType.
            if (locator.Scope == SystemPart.HearingInstrument && locator.Side == null)
            {
                return arguments.InstrumentSelection.StrictSides()
                    .Select(s => ProdRegsUtil.Find(arguments.ProdRegs, locator.CloneWithSide(s)))
                    .OfType<StringProdRegs>()
                    .Any(p => p.Value == this.Value);
            }
            else
            {
                // A missing or non-string register yields null, which matches only a null Value.
                var stringProdReg = ProdRegsUtil.Find(arguments.ProdRegs, locator) as StringProdRegs;
                return stringProdReg?.Value == Value;
            }
        }
    }
}
