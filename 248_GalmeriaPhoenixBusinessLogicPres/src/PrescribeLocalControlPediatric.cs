/*
 * Pediatric counterpart of the LocalControl unit, marked by IPediatricPrescribeUnit. Call control,
 * program change and mute start as Disable, and volume control follows the patient's age group
 * flag.
 */
using Syrora.MpConfig;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeLocalControlPediatric : PrescribeLocalControlBase, IPediatricPrescribeUnit
    {
        public PrescriptionProperty PrescriptionProperty => PrescriptionProperty.Pediatric;

        [ImportingConstructor]
        public PrescribeLocalControlPediatric(IQueryVariabilityModel queryVariabilityModel, IPediatricConfiguration pediatricConfiguration) : base(queryVariabilityModel, pediatricConfiguration)
        {
        }


        protected override string LocalCallControlEnabledInitial(HipcConfiguration instrumentId, Syrora.AudiologyService.ClinicalPatientData clientData)
        {
            return Disable;
        }

        protected override string VolumeControlEnabledInitial(IPrescribeContext prescribeContext)
        {
            // The base class applies its hardware rules afterwards. For example, a non-BAHS
            // instrument with a control wheel still gets volume control enabled when this returns
            // Disable.
            if (!pediatricConfiguration.GetPediatricAgeGroup(prescribeContext.ClinicalPatient, prescribeContext.PreferenceData).VolumeControl)
            {
                return Disable;
            }


            return Enable;
        }

        protected override string ProgramChangeEnabledInitial(Sideable<InstrumentSelectionData> instrumentSelectionData)
        {
            return Disable;
        }

        protected override string MuteEnabledInitial()
        {
            return Disable;
        }
    }
}
