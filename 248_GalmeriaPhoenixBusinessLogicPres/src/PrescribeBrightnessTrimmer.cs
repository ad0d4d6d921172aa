/*
 * Produces the "BrightnessTrimmer" prescription unit by choosing one injected IBrightnessRule by
 * the program's rationale name and writing its trimmer value into the unit's "Rule" field. The
 * instrument key and the P1 program setup for the context's side are passed along so a rule can
 * resolve programs that defer to P1.
 */
using System.Collections.Generic;
using System.Linq;

using Syrora.AudiologyService;
using Syrora.MpConfig;

using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeBrightnessTrimmer : IPrescribeUnit
    {
        private readonly IEnumerable<IBrightnessRule> brightnessRules;

        public string ProdRegsUnitName => "BrightnessTrimmer";

        [ImportingConstructor]
        public PrescribeBrightnessTrimmer(IEnumerable<IBrightnessRule> brightnessRules)
        {
            this.brightnessRules = brightnessRules;
        }

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            var instrumentId = prescribeContext.InstrumentSelectionData.Value(prescribeContext.Side).InstrumentKey;
            var programSetup = prescribeContext.ProgramSetup;
            // Indexing by P1 requires the selection data for this side to contain a P1 program; it
            // is fetched even when the current program is P1 itself.
            var p1Program = prescribeContext.InstrumentSelectionData.Value(prescribeContext.Side).Programs[ProgramId.P1];

            return new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName])
            {
                ["Rule", false] = GetBrightnessTrimmerValue(prescribeContext.ClinicalPatient, prescribeContext.ProgramSetup.RationaleName, instrumentId, programSetup, p1Program)
            }.ToProdRegsUnit();
        }

        private string GetBrightnessTrimmerValue(ClinicalPatientData clientData, string rationaleName, HipcConfiguration instrumentId, ProgramSetup program, ProgramSetup p1Program)
        {
            // The first match wins when several rules list the same rationale, following the order
            // of the injected sequence.
            var rule = brightnessRules.FirstOrDefault(c => c.FittingRationale.Contains(rationaleName));

            if (rule == null)
            {
                // A rule listing "Default" serves as the fallback; the exception is thrown only
                // when neither lookup finds a rule.
                rule = brightnessRules.FirstOrDefault(c => c.FittingRationale.Contains("Default"));
                if (rule == null)
                {
                    throw new PrescriptionException("Illegal rationale name. Cannot find a Brightness Rule related to the rationale name : " + rationaleName);
                }
            }

            return rule.GetTrimmerValue(clientData.PersonalizationRules, instrumentId, program, p1Program);
        }
    }
}
