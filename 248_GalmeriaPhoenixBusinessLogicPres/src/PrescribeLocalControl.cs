/*
 * Supplies the adult starting values that PrescribeLocalControlBase then gates by the instrument's
 * buttons and wheels. Call control depends on age and device variants, volume control on age and
 * power category, program change on the number of programs, and mute starts as Enable.
 */
using Syrora.MpConfig;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeLocalControl : PrescribeLocalControlBase
    {
        private readonly IPowerCategoryProvider powerCategoryProvider;
        private readonly IQueryHipcModel hipcModel;

        [ImportingConstructor]
        public PrescribeLocalControl(IQueryVariabilityModel queryVariabilityModel, IPediatricConfiguration pediatricConfiguration, IQueryHipcModel hipcModel, IPowerCategoryProvider powerCategoryProvider)
            : base(queryVariabilityModel, pediatricConfiguration)
        {
            this.hipcModel = hipcModel;
            this.powerCategoryProvider = powerCategoryProvider;
        }

        [Requirement("SD005_v11.2446")]
        protected override string LocalCallControlEnabledInitial(HipcConfiguration instrumentId, Syrora.AudiologyService.ClinicalPatientData clientData)
        {
            // All four conditions must hold: an adult patient, two-way audio streaming available,
            // some push button, and a wireless radio. If any one fails, the result is Disable.
            if (!clientData.IsChild() && GetVariantAndCompare(instrumentId, "FVM.TwoWayAudioStreaming", "FVM.TwoWayAudioStreaming.Available") && instrumentId.PushButton() != "HIPC.PushButton.None" && instrumentId.WirelessRF() != "HIPC.WirelessRF.No")
            {
                return Enable;
            }

            return Disable;
        }

        [Requirement("SD005_v11.2168")]
        protected override string VolumeControlEnabledInitial(IPrescribeContext prescribeContext)
        {
            // A BAHS instrument with any push button gets Enable before the age and power checks;
            // for that case the base class returns this value unchanged.
            if (IsBAHSWithAnyPushButton(prescribeContext))
            {
                return Enable;
            }

            // Otherwise, a child on the pediatric prescription gets Disable, and so does an
            // instrument whose level is outside the Power category.
            if ((prescribeContext.ClinicalPatient.IsChild() && pediatricConfiguration.UsePediatricPrescription(prescribeContext.ClinicalPatient, prescribeContext.PreferenceData)) ||
                !powerCategoryProvider.IsPowerCategory(prescribeContext.InstrumentKey().GetLevel(hipcModel), PowerCategory.Power))
            {
                return Disable;
            }

            return Enable;
        }

        [Requirement("SD005_v11.2171")]
        protected override string ProgramChangeEnabledInitial(Sideable<InstrumentSelectionData> instrumentSelectionData)
        {
            // Enable when any selected instrument has more than one program setup; one program
            // each gives Disable.
            if (instrumentSelectionData.Any(e => e.Programs.ProgramSetups.Length > 1))
            {
                return Enable;
            }

            return Disable;
        }

        [Requirement("SD005_v11.2176")]
        protected override string MuteEnabledInitial()
        {
            return Enable;
        }
    }
}
