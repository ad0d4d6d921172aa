// using AuditorySceneAnalyzer.Utility;
using Syrora.AudiologyService;
using Galmeria.Phoenix.Composition;


namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Exported as a shared IPrescribeUnit that fills the ProgramControlRestrictions unit from
    /// patient data alone.
    /// </summary>
    [Export(new[] { typeof(IPrescribeUnit) }, IsSingleton = true)]
    internal class PrescribeProgramControlRestrictions : IPrescribeUnit
    {
        public string ProdRegsUnitName => "ProgramControlRestrictions";

        // Both properties are written on every call, so neither is reported as UNSET by the
        // wrapper.
        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            //Recreate the unit with PropertySpec wrapped
            var prodRegsUnitWrapper = new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName]);

            //2020-09-03: DAI Start Up is always prescribed as DAI And M
            prodRegsUnitWrapper["DAIProgramChange", false] = GetPrescribedDAIProgramChange(prescribeContext.ClinicalPatient);
            prodRegsUnitWrapper["DAIStartupProgram", false] = "DAIAndM";

            return prodRegsUnitWrapper.ToProdRegsUnit();
        }

        // Children get "Disable" for the DAI program change and everyone else gets "Enable".
        // IsChild on the passed client data decides, so the result follows that data on each call.
        string GetPrescribedDAIProgramChange(Syrora.AudiologyService.ClinicalPatientData clientData)
        {
            if(!clientData.IsChild())
            {
                return "Enable";
            }

            return "Disable";
        }
    }
}
