using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;

using Syrora.AudiologyService;
using Galmeria.Phoenix;

/// <summary>Prescription engine interface</summary>
public interface IPrescriptionEngine
{
    /// <summary>Prescribes ProdRegs for the selected instruments based on client data and preferences.</summary>
    /// <param name="clientData">Patient data.</param>
    /// <param name="instrumentSelection">Hearing instrument selection for the patient.</param>
    /// <param name="preferences">Audiologist preferences for the patient.</param>
    /// <param name="adaptationStep">The step of the adaptation process for which the ProdRegs should be prescribed.</param>
    /// <param name="externalInfo">The external info.</param>
    /// <returns>Prescribed system type ProdRegs for the hearing instrument.</returns>
    SystemProdRegs PrescribeProdRegs(
        ClinicalPatientData clientData,
        Sideable<InstrumentSelectionData> instrumentSelection,
        PreferenceData preferences,
        AdaptationStep adaptationStep = AdaptationStep.Prescribed,
        Sideable<PrescriptionExternalInfo?>? externalInfo = null);

    /// <summary>Prescribes ProdRegs Unit.  A single Unit based on client data and preferences.</summary>
    /// <param name="clientData">Patient data.</param>
    /// <param name="instrumentSelection">Hearing instrument selection for the patient.</param>
    /// <param name="preferences">Audiologist preferences for the patient.</param>
    /// <param name="prodRegsUnitName">Name of the ProdRegs unit to prescribe.</param>
    /// <param name="programId">Optional parameter for the program ID, needed for the programs.</param>
    /// <param name="adaptationStep">The step of the adaptation process for which the ProdRegs should be prescribed..</param>
    /// <param name="externalInfo">The external info.</param>
    /// <returns>Prescribed ProdRegs Unit</returns>
    Sideable<ProdRegsUnit?> PrescribeProdRegsUnit(
        ClinicalPatientData clientData,
        Sideable<InstrumentSelectionData> instrumentSelection,
        PreferenceData preferences,
        string prodRegsUnitName,
        ProgramId? programId,
        AdaptationStep adaptationStep = AdaptationStep.Prescribed,
        Sideable<PrescriptionExternalInfo?>? externalInfo = null);

    /// <summary>
    /// Prescribes the acoustics.
    /// </summary>
    /// <param name="clientData">The patient information needed for the prescription.</param>
    /// <param name="instrumentSelections">
    /// The instrument selections.
    /// </param>
    /// <param name="partialAcoustics"> A partial acoustics to be used instead of prescribing </param>
    /// <param name="hcpPreferenceData">The preferences information needed for the prescription.</param>
    Sideable<AcousticsConfiguration?>? PrescribeAcoustics(
        ClinicalPatientData clientData,
        Sideable<InstrumentSelectionData> instrumentSelections,
        Sideable<AcousticsConfiguration?>? partialAcoustics,
        PreferenceData? hcpPreferenceData);

    /// <summary>
    /// Prescribes the global parts of the configuration.
    /// </summary>
    /// <param name="clientData">The patient information needed for the prescription.</param>
    /// <param name="instrumentSelections">
    /// The instrument selections.
    /// </param>
    /// <param name="hcpPreferenceData">The preferences information needed for the prescription.</param>
    Sideable<AcousticsConfiguration?>? PrescribeAcoustics(
        ClinicalPatientData clientData,
        Sideable<InstrumentSelectionData> instrumentSelections,
        PreferenceData? hcpPreferenceData);


   /// <summary>
   /// Prescribes all programs.
   /// </summary>
   /// <param name="clientData">Patient data.</param>
   /// <param name="hcpPreferences">The audiologist preferences for the patient.</param>
   /// <param name="instruments">The instruments.</param>
    Sideable<ProgramConfiguration?>? PrescribePrograms(
        ClinicalPatientData clientData,
        PreferenceData? hcpPreferences,
        Sideable<HipcConfiguration?>? instruments);

    /// <summary>
    /// Prescribes all programs.
    /// </summary>
    /// <param name="clientData">Patient data.</param>
    /// <param name="hcpPreferences">The audiologist preferences for the patient.</param>
    /// <param name="instruments">The instruments.</param>
    /// <param name="rationale">Determines whether or not to generate rational information on the applied prescription rules.</param>
    Sideable<ProgramConfiguration?>? PrescribePrograms(
        ClinicalPatientData clientData,
        PreferenceData? hcpPreferences,
        Sideable<HipcConfiguration?>? instruments, string? rationale);
}
