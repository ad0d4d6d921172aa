// Own code: the rationale choice of ProgramsPrescriber, written from its caller and the HCP preferences.
namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    internal partial class ProgramsPrescriber
    {
        /// <summary>
        /// A rationale given by the caller wins; otherwise the HCP's default for children, for super/ultra power
        /// instruments (SP/UP) or for adults.
        /// </summary>
        private string GetRationalePreference(Syrora.AudiologyService.ClinicalPatientData clientData, Syrora.AudiologyService.PreferenceData hcpPreferences,
            Galmeria.Phoenix.HipcConfiguration anyInstrument, string rationale)
        {
            if (!string.IsNullOrEmpty(rationale))
            {
                return rationale;
            }

            if (clientData.IsChild() && !string.IsNullOrEmpty(hcpPreferences.ChildDefaultRationale))
            {
                return hcpPreferences.ChildDefaultRationale;
            }

            if (anyInstrument != null && !string.IsNullOrEmpty(hcpPreferences.AdultDefaultSPUPRationale)
                && powerCategoryProvider.IsPowerCategory(anyInstrument.GetLevel(hipcModel), PowerCategory.SuperPower))
            {
                return hcpPreferences.AdultDefaultSPUPRationale;
            }

            return hcpPreferences.AdultDefaultRationale;
        }
    }
}
