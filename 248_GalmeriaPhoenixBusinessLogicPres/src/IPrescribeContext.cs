/*
 * Holds everything one prescription pass needs for a single side and program: client data,
 * instrument selections for both sides, program setup, external info, adaptation step and
 * preferences. It also resolves IPrescribeUnit instances and their ProdRegsUnit results by unit
 * name and PrescriptionProperty, and exposes UnitSpecs keyed by string. Frequencies, kneepoints
 * and real-ear spectra come from query models or engines that the caller passes in, so the context
 * itself does not have to hold those services.
 */
using Syrora.AudiologyService;
using Syrora.MpConfig;
using System.Collections.Generic;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.EngineCore;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Variabilities;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.Constants;
// using DigitalReceiverSlopeTable = Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Targets.DigitalReceiverSlopeTable;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base.Exceptions;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    public interface IPrescribeContext
    {
        ClinicalPatientData ClinicalPatient { get; }
        /// <summary>
        /// Side is one StrictSide while InstrumentSelectionData covers both sides, so code can
        /// compare the two ears and still know which one is being prescribed.
        /// </summary>
        StrictSide Side { get; }
        Sideable<InstrumentSelectionData> InstrumentSelectionData { get; }
        ProgramSetup ProgramSetup { get; }
        PrescriptionExternalInfo PrescriptionExternalInfo { get; }
        AdaptationStep AdaptationStep { get; }
        PreferenceData PreferenceData { get; }

        /// <summary>
        /// Takes a unit object rather than a name, unlike PrescribeUnit, which resolves the unit
        /// from a name and PrescriptionProperty.
        /// </summary>
        ProdRegsUnit GetOrPrescribe(IPrescribeUnit prescribeUnit);
        IPrescribeUnit GetUnit(string name, PrescriptionProperty prescriptionProperty);
        ProdRegsUnit PrescribeUnit(string unitName, PrescriptionProperty prescriptionProperty);
        IReadOnlyDictionary<string, UnitSpec> UnitSpecs { get; }

        double[] FittingCenterFrequencies(IQueryConstantsModel constantsModel, HipcConfiguration hipcConfiguration);
        double[][] KneepointsConstant(IQueryConstantsModel constantsModel, HipcConfiguration hipcConfiguration);

        Spectrum CorrectedRecdd(IRealEarEngine realEarEngine);
        Spectrum Reug(IRealEarEngine realEarEngine, string rationaleName = "");
    }
}
