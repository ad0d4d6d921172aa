/*
 * Builds the initial program list for each fitted side of a hearing instrument pair. One rationale
 * and one slot-1 template are resolved from the first fitted side. Every strict side is then
 * walked, adding setups keyed by ProgramId through AddProgramSetup, whose replace flag decides
 * whether a later setup overrides an earlier one. Auditorium telecoil programs are added only when
 * the device offers the template and the telecoil rule holds, with a shadow entry mirrored onto
 * the opposite side. Each side's setups are finally sorted by ProgramId, so insertion order does
 * not affect the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IProgramsPrescriber), IsSingleton = true)]
    internal partial class ProgramsPrescriber : IProgramsPrescriber
    {
        private const string FittingRationaleAssignment = "FSVM.FittingRationaleAssignment";

        private const string RationalePerHI = "FSVM.FittingRationaleAssignment.RationalePerHI";

        private readonly IQueryVariabilityModel queryVariabilityModel;
        private readonly IQueryHipcModel hipcModel;
        private readonly IPowerCategoryProvider powerCategoryProvider;

        [ImportingConstructor]
        public ProgramsPrescriber(IQueryVariabilityModel queryVariabilityModel, IQueryHipcModel hipcModel,
            IPowerCategoryProvider powerCategoryProvider)
        {
            this.queryVariabilityModel = queryVariabilityModel;
            this.hipcModel = hipcModel;
            this.powerCategoryProvider = powerCategoryProvider;
        }

        public Sideable<ProgramConfiguration> PrescribePrograms(Syrora.AudiologyService.ClinicalPatientData clientData, Syrora.AudiologyService.PreferenceData hcpPreferences,
            Sideable<Galmeria.Phoenix.HipcConfiguration> instruments, string rationale = null)
        {
            if (clientData == null)
                throw new ArgumentNullException(nameof(clientData));
            if (hcpPreferences == null)
                throw new ArgumentNullException(nameof(hcpPreferences));
            if (instruments == null)
                throw new ArgumentNullException(nameof(instruments));

            var strictSides = instruments.StrictSides().ToList();
            // The rationale and the slot-1 template come from this one instrument and are then
            // used for both sides.
            var anyInstrument = strictSides.Any() ? instruments.Value(strictSides.First()) : null;

            var rationalePreference = GetRationalePreference(clientData, hcpPreferences, anyInstrument, rationale);

            // First throws InvalidOperationException when no user program template offers Slot1.
            var slot1TemplateName = GetPossibleProgramsForSlot1(anyInstrument).First();
            var programSetups = instruments.Select(instrument => new List<ProgramSetup>());

            // Any side counts: one custom instrument with a telecoil turns the rule on for both
            // sides.
            var hftCustomizedByHipEditorV2 = instruments.AsEnumerable().Any(instrument => instrument.IsCustom() && instrument.Telecoil() == "HIPC.Telecoil.Yes");
            // Children never get the telecoil program assigned this way, whatever the preference
            // says.
            var shouldAssignTcAsP2 = !clientData.IsChild() && (hcpPreferences.AssignTelecoilProgramAsP2 || hftCustomizedByHipEditorV2);

            foreach (var strictSide in instruments.StrictSides())
            {
                var programSetupList = programSetups.Value(strictSide);
                AddProgramSetup(programSetupList, ProgramId.AllSounds, slot1TemplateName, rationalePreference);

                var hipcConfiguration = instruments.Value(strictSide);
                var hearingDeviceConfiguration = hipcConfiguration.ToHearingDeviceConfiguration();
                if (queryVariabilityModel.GetUserProgramTemplates(hearingDeviceConfiguration).Contains("PTM.Template.AuditoriumCoil") && shouldAssignTcAsP2)
                {
                    AddProgramSetup(programSetupList, ProgramId.Auditorium, "PTM.Template.AuditoriumCoil", rationalePreference);

                    var flippedSide = strictSide.Flip();
                    var oppositeProgramSetup = programSetups.Value(flippedSide);
                    // This step is skipped when the opposite side has no setup list.
                    if (oppositeProgramSetup != null)
                    {
                        // Passing false keeps whatever the opposite side already has, so a real
                        // AuditoriumCoil added there earlier survives. If the opposite side is
                        // visited later and offers the template, its own call with replace set
                        // overwrites this shadow entry.
                        AddProgramSetup(oppositeProgramSetup, ProgramId.Auditorium, "PTM.Template.ShadowCalculated", rationalePreference, false);
                    }
                }

                // Phone, ShadowInherit and TV are added on every side regardless of the device's
                // templates.
                AddProgramSetup(programSetupList, ProgramId.Phone, "PTM.Template.AutoPhone", rationalePreference);
                AddProgramSetup(programSetupList, ProgramId.ShadowInherit, "PTM.Template.ShadowInherit", rationalePreference);

                AddProgramSetup(programSetupList, ProgramId.TV, "PTM.Template.TV", rationalePreference);

                var nonUserProgramTemplateNames = queryVariabilityModel.GetNonUserProgramTemplates(hearingDeviceConfiguration);
                if (nonUserProgramTemplateNames.Any(template => template.Equals("PTM.Template.RemoteMic")))
                    AddProgramSetup(programSetupList, ProgramId.RemoteMic, "PTM.Template.RemoteMic", rationalePreference);

                // The DAI-and-microphone template brings the plain DAI program and its shadow
                // program with it.
                if (nonUserProgramTemplateNames.Any(template => template.Equals("PTM.Template.DAIAndMic")))
                {
                    AddProgramSetup(programSetupList, ProgramId.DAIAndMic, "PTM.Template.DAIAndMic", rationalePreference);
                    AddProgramSetup(programSetupList, ProgramId.DAI, "PTM.Template.DAI", rationalePreference);
                    AddProgramSetup(programSetupList, ProgramId.DAIShadowInherit, "PTM.Template.DAIShadowInherit", rationalePreference);
                }
            }

            var result = programSetups.Select(programSetups =>
                new ProgramConfiguration
                {
                    ProgramSetups = programSetups.OrderBy(program => program.ProgramId).ToArray()
                }
            );

            return result;
        }

        private string[] GetPossibleProgramsForSlot1(Galmeria.Phoenix.HipcConfiguration hipcConfiguration)
        {
            var instrument = hipcConfiguration.ToHearingDeviceConfiguration();
            // The model's template order is kept, so the caller's First picks the earliest
            // template whose PTM.ProgramSlot variants include Slot1.
            return queryVariabilityModel.GetUserProgramTemplates(instrument).Where(programTemplate =>
                    queryVariabilityModel.GetVariants(instrument, programTemplate, "PTM.ProgramSlot").
                        Contains("PTM.ProgramSlot.Slot1")).ToArray();
        }

        public static void AddProgramSetup(List<ProgramSetup> programs, ProgramId programId, string programTemplate, string rationaleName, bool replace = true)
        {
            // Only the first setup with this ProgramId is checked and removed.
            var existingSetup = programs.FirstOrDefault(program => program.ProgramId == programId);
            // With replace false an existing setup wins. With replace true the old setup is
            // dropped and the new one appended, so repeated calls keep a single setup per
            // ProgramId.
            if (!replace && existingSetup != null)
            {
                return;
            }
            if (replace && existingSetup != null)
            {
                programs.Remove(existingSetup);
            }
            programs.Add(new ProgramSetup
            {
                ProgramId = programId,
                ProgramTemplate = programTemplate,
                RationaleName = rationaleName
            });
        }

        internal static bool IsDslRationale(string rationaleName)
        {
            // This is an exact, case-sensitive comparison against two rationale names; anything
            // else, including null, gives false.
            return rationaleName == "FVM.FittingRationale.DSL50aAdult" || rationaleName == "FVM.FittingRationale.DSL50aPaed";
        }
    }
}
