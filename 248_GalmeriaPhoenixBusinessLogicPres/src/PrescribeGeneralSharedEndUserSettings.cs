/*
 * Prescribes the GeneralSEUS unit. Volume persistence, tap volume control and tap program control
 * are set to the fixed value Disable, and tap call control is computed from the device's feature
 * variants and the patient. TapCallControl asks the variability model for the FVM.TapControls
 * variants of the side's hearing device configuration and treats a null answer as no variants.
 */
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.CoreContracts;
using ExportAttribute = Galmeria.Phoenix.Composition.ExportAttribute;
using ImportingConstructorAttribute = Galmeria.Phoenix.Composition.ImportingConstructorAttribute;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit),IsSingleton = true)]
    internal class PrescribeGeneralSharedEndUserSettings : IPrescribeUnit
    {
        private readonly IQueryVariabilityModel variabilityModel;

        [ImportingConstructor]
        public PrescribeGeneralSharedEndUserSettings(IQueryVariabilityModel variabilityModel)
        {
            this.variabilityModel = variabilityModel;
        }

        public string ProdRegsUnitName => "GeneralSEUS";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            return new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName])
            {
                ["VolumePersistence", true] = "Disable",
                ["TapCallControl", true] = TapCallControl(prescribeContext),
                ["TapVolumeControl", true] = "Disable",
                ["TapProgramControl", true] = "Disable"
            }.ToProdRegsUnit();
        }

        private string TapCallControl(IPrescribeContext prescribeContext)
        {
            var featureDomain = "FVM.TapControls";

            // Enable requires the CallControl variant and a patient who is not a child. An adult
            // whose variants include FVM.TapControls.CallControl gets Enable, and a child with the
            // same device gets Disable.
            var supportsCallControl = (variabilityModel.GetVariants(prescribeContext.InstrumentKey().ToHearingDeviceConfiguration(), featureDomain) ?? new string[0])
                .Contains(featureDomain + ".CallControl");

            return supportsCallControl && !prescribeContext.ClinicalPatient.IsChild() ? "Enable" : "Disable";
        }
    }
}
