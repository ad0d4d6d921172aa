using Syrora.AudiologyService;
// using Syrora.CastingGroups.SemioCast;
// using Syrora.CastingGroups.SemioCast.Interfaces;
// using Syrora.CastingGroups.SemioCast.Model;
// using Phoenix.ApplicationService.LoggingServiceInterface;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base.Exceptions;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Decides between pediatric and standard prescription from the client data and HCP
    /// preferences.
    /// </summary>
    public interface IPediatricConfiguration
    {
        /// <summary>
        /// Determine whether to use the Pediatric prescription method.
        /// </summary>
        bool UsePediatricPrescription(ClinicalPatientData clientData, PreferenceData preferenceData);

        /// <summary>
        /// Only meaningful when UsePediatricPrescription is true.
        /// </summary>
        PediatricAgeGroup GetPediatricAgeGroup(ClinicalPatientData clientData, PreferenceData preferenceData);
    }
}
