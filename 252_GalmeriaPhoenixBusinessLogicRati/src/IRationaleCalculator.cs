using Syrora.AudiologyService;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes;

namespace Galmeria.Phoenix.BusinessLogic.RationaleEngine
{
    /// <summary>
    /// Calculation engine for computing of targets.
    /// </summary>
    public interface IRationaleCalculator
    {
        /// <summary>
        /// Calculate an hearing target, using the Phoenix Library on the client computer.
        /// </summary>
        public Sideable<Target[]> CalculateClientTarget(
            ClinicalPatientData clinicalPatient,
            Sideable<InstrumentSelectionData> instrumentSelectionData);

        /// <summary>
        /// Calculate an hearing target, using the Phoenix Library on the platform.
        /// </summary>
        public Target CalculatePlatformTarget(
            ClinicalPatientData clinicalPatient,
            Sideable<InstrumentSelectionData> instrumentSelectionData,
            StrictSide side,
            ProgramId programId);

        /// <summary>
        /// Calculate an ventilation target
        /// </summary>
        public Target CalculateVentPrescriptionTarget(
            ClinicalPatientData clinicalPatient,
            Sideable<InstrumentSelectionData> instrumentSelectionData,
            StrictSide side);
    }
}
