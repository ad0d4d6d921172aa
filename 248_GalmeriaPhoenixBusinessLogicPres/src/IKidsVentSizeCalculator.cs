/*
 * Takes a vent AcousticOption that has already been chosen and returns an AcousticOption to use in
 * its place, decided from the earpiece name, client data and instrument configuration; callers
 * should keep the returned option, not the input.
 */
using Syrora.AudiologyService;
using Syrora.MpConfig;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Variabilities;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine;
// using Galmeria.PrescriptionEngine.PrescriptionTable.EngineHelpers.PersonGainRules;
// using CommonResources = Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base.CommonResources;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    internal interface IKidsVentSizeCalculator
    {
        AcousticOption LimitVentForKids(AcousticOption ventOption, string earpiece, ClinicalPatientData client, HipcConfiguration hipcConfiguration);
    }
}
