/*
 * Adds a shadow_autophone program to every side of the session's instrument selection that lacks
 * one. For each such side it inserts a program setup and a matching prodreg unit, each right after
 * that side's autophone entry. Prodregs are copied from the opposite side when it already has a
 * shadow unit; otherwise they are prescribed for that side alone.
 */
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using static Syrora.AudiologyService.DataConverters;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    internal static class AutophoneShadow
    {
        // Static method to add Autophone Shadow for both sides
        internal static bool AddAutophoneShadow(SessionData sessionData, IPrescriptionEngine prescriptionEngine)
        {
            var instrumentSelection = sessionData.InstrumentSelection;
            // True when at least one side received a shadow program, so the caller can tell
            // whether the session changed.
            bool modified = false;
            foreach (var side in instrumentSelection.StrictSides())
            {
                // This check makes repeated calls harmless: a side that already has a shadow
                // program is skipped.
                if (!instrumentSelection.Value(side).Programs.ProgramSetups.AsEnumerable().Any(x => x.ProgramId == ProgramId.shadow_autophone))
                {
                    AddAutophoneShadow(sessionData, side, prescriptionEngine);
                    modified = true;
                }
            }

            return modified;
        }

        // Static method to add Autophone Shadow for a single side
        private static void AddAutophoneShadow(SessionData sessionData, StrictSide side, IPrescriptionEngine prescriptionEngine)
        {
            var programSetup = sessionData.InstrumentSelection.Value(side).Programs;
            // Takes the first setup whose ProgramId is the enum's default value; First throws if
            // there is none. The shadow program inherits its rationale.
            var autophoneProgram = programSetup.ProgramSetups.Where(p => p.ProgramId == default(ProgramId)).First();
            var shadowProgram = new ProgramSetup
            {
                ProgramId = ProgramId.shadow_autophone,
                ProgramTemplate = "PTM.Template.ShadowInherit",
                RationaleName =  autophoneProgram.RationaleName
            };
            // The setup is inserted before prodregs are fetched, so the selection copied for
            // prescribing already lists the shadow program. If no autophone entry exists, both
            // arrays stay unchanged.
            programSetup.ProgramSetups = ArrayHelper.AddAfterAutophone(programSetup.ProgramSetups, shadowProgram);

            var prodRegs = sessionData.HISystemConfiguration.HIProdRegs.Value(side);
            var programProdRegs = GetProdRegsForAutophoneShadow(sessionData, side, prescriptionEngine);
            prodRegs.ProgramUnits = ArrayHelper.AddAfterAutophone(prodRegs.ProgramUnits, programProdRegs);
        }

        // Static method to get Prodregs for the Autophone shadow program
        private static ProgramProdRegs GetProdRegsForAutophoneShadow(SessionData sessionData, StrictSide side, IPrescriptionEngine prescriptionEngine)
        {
            var otherSide = side.Flip();
            if (sessionData.HISystemConfiguration.HIProdRegs.HasSide(otherSide))
            {
                // try to copy otherside
                var prodregOther = sessionData.HISystemConfiguration.HIProdRegs.Value(otherSide).ProgramUnits
                    .FirstOrDefault(p => p.ProgramId == ProgramId.shadow_autophone);

                // Copying the opposite side's existing unit keeps both sides' shadow settings
                // equal and avoids a new prescription.
                if (prodregOther != null)
                {
                    return prodregOther.Copy();
                }
            }

            // Only this side is assigned, so the engine prescribes for one instrument. Its
            // selection is a copy, so the session itself is not passed in.
            var sideableInstrumentSelectionDatum = new Sideable<InstrumentSelectionData>();
            sideableInstrumentSelectionDatum.Assign(side, sessionData.InstrumentSelection.Value(side).Copy());
            var prodregs = prescriptionEngine.PrescribeProdRegs(
                sessionData.ClientData?.ClinicalPatient.ToClinicalPatientData(), 
                sideableInstrumentSelectionDatum, 
                sessionData.HcpPreferences, 
                AdaptationStep.Fit,
                null);
            // First throws if the prescription holds no side or no shadow_autophone unit.
            return prodregs.HIProdRegs.AsEnumerable().First().ProgramUnits.First(p => p.ProgramId == ProgramId.shadow_autophone);
        }
    }
}
