// Own code: IPediatricConfiguration, which the prescription units import and nothing implemented, written from
// its callers and the pediatric fitting mode engine's age-group rule (244).
using System.Linq;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPediatricConfiguration), IsSingleton = true)]
    internal sealed class PediatricConfiguration : IPediatricConfiguration
    {
        /// <summary>
        /// Children in one of the HCP's pediatric age groups get the pediatric prescription.
        /// </summary>
        public bool UsePediatricPrescription(ClinicalPatientData clientData, PreferenceData preferenceData) =>
            clientData.IsChild() && GetPediatricAgeGroup(clientData, preferenceData) != null;

        /// <summary>
        /// The first of the HCP's age groups whose boundaries (inclusive) hold the client's age.
        /// </summary>
        public PediatricAgeGroup GetPediatricAgeGroup(ClinicalPatientData clientData, PreferenceData preferenceData)
        {
            var group = preferenceData?.PediatricAgeGroup?.FirstOrDefault(ageGroup =>
                ageGroup.LowerAgeBoundaryInMonths <= clientData.AgeInMonths && ageGroup.UpperAgeBoundaryInMonths >= clientData.AgeInMonths);
            return group == null
                ? null
                : new PediatricAgeGroup
                {
                    LowerAgeBoundaryInMonths = group.LowerAgeBoundaryInMonths,
                    UpperAgeBoundaryInMonths = group.UpperAgeBoundaryInMonths,
                    DnnPreferences = group.DnnPreferences?.Copy(),
                    OsnPreferences = group.OsnPreferences?.Copy(),
                    VolumeControl = group.VolumeControl,
                    SpatialNoiseReduction = group.SpatialNoiseReduction,
                };
        }
    }
}
