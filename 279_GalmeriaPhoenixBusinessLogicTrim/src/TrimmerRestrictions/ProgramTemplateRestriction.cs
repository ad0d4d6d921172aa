/*
 * Restricts a setting by the template of the program at the locator's slot, using either an allow
 * list or a deny list. CreateRestriction holds the whole check, so a subclass can reuse it for
 * read-only state. Sides are taken from the locator, or else from the sides whose template is not
 * shadow-calculated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    [Serializable]
    public class ProgramTemplateRestriction : TrimmerRestriction
    {
        [XmlArray("AcceptableTemplates")]
        public string[] AcceptableTemplates { get; set; }

        [XmlArray("DisabledTemplates")]
        public string[] DisabledTemplates { get; set; }

        public override bool Applicable(RestrictionArguments arguments)
        {
            return CreateRestriction(arguments);
        }

        protected bool CreateRestriction(RestrictionArguments arguments)
        {
            // The two lists are mutually exclusive; configuring both throws on every evaluation.
            if (AcceptableTemplates != null && DisabledTemplates != null)
            {
                throw new System.Reflection.AmbiguousMatchException("Both acceptable and disabled templates are not allowed.");
            }

            if (!arguments.Locator.ProgramSlot.HasValue)
            {
                // bypassing the restriction because it will be always applied when there is no program
                // because the locator of the TrimmerLocator that the property is being accessed from will be missing it
                return true;
            }

            // Without a side on the locator, every side whose program is not shadow-calculated is
            // checked. If all are filtered out, the loop runs zero times and the result is false.
            var sidesToBeCheck = arguments.Locator.Side != null 
                ? new[] { arguments.Locator.Side.Value } 
                : GetNonShadowCalculatedSides(arguments); 

            var programId = ProdRegsUtil.ProgramSlotToProgramId(arguments.Locator.ProgramSlot.Value);

            // Any single offending side is enough. With AcceptableTemplates {A, B} and template C,
            // C is not accepted, so the result is true. With neither list set, only a missing or
            // empty template restricts.
            foreach (var side in sidesToBeCheck)
            {
                var instrumentSelectionData = arguments.InstrumentSelection.Value(side);
                var programTemplate = instrumentSelectionData.Programs.ProgramSetups
                                                        .FirstOrDefault(ps => ps.ProgramId == programId)?.ProgramTemplate;

                //if program template is null, we do not know the actual template of the program, so switch on restriction as precaution.
                if (string.IsNullOrEmpty(programTemplate) ||
                    this.AcceptableTemplates != null && !this.AcceptableTemplates.Contains(programTemplate)
                    || this.DisabledTemplates != null && this.DisabledTemplates.Contains(programTemplate))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Keeps a side when its program or template is missing, or when the template text does not
        /// contain ShadowCalculated. The sequence is lazy and is evaluated in the caller's loop.
        /// </summary>
        private static IEnumerable<StrictSide> GetNonShadowCalculatedSides(RestrictionArguments arguments)
        {
            var programSlot = arguments.Locator.ProgramSlot.Value;
            var programId = ProdRegsUtil.ProgramSlotToProgramId(programSlot);
            return arguments.InstrumentSelection.StrictSides()
                .Select(strictSide => new
                {
                    strictSide,
                    program = arguments.InstrumentSelection.Value(strictSide).Programs[programId]
                })
                .Where(a => string.IsNullOrEmpty(a.program?.ProgramTemplate) || !a.program.ProgramTemplate.Contains("ShadowCalculated"))
                .Select(a => a.strictSide);
        }
    }
}
