/*
 * Prescribes the SensorFusedAudiology control from the current program's template. The variability
 * model must return exactly one variant for the PTM.SensorFusedAutomaticsPrescription key, and the
 * last dot segment of that variant becomes the value, while children get Off.
 */
using System;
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
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeSensorFusedAudiology : IPrescribeUnit
    {
        private readonly IQueryVariabilityModel queryVariabilityModel;
        private readonly string offValue = "Off"; 
        private readonly string PTMKey = "PTM.SensorFusedAutomaticsPrescription";

        [ImportingConstructor]
        public PrescribeSensorFusedAudiology(IQueryVariabilityModel queryVariabilityModel)
        {
            this.queryVariabilityModel = queryVariabilityModel;
        }

        public string ProdRegsUnitName => "SensorFusedAudiology";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            var hearingDeviceConfiguration = prescribeContext.SideInstrument().InstrumentKey.ToHearingDeviceConfiguration();

            var programTemplate = prescribeContext.ProgramSetup.ProgramTemplate;
            // Single throws when zero or several variants come back, and a null result also
            // throws, so the template must define exactly one choice.
            var variant = queryVariabilityModel.GetVariants(hearingDeviceConfiguration, programTemplate, PTMKey).Single();
            // The variant is queried before the child check, so the single-variant requirement
            // applies to children as well. For an adult, a variant ending in ".On" gives "On".
            var value = prescribeContext.ClinicalPatient.IsChild() ? offValue : variant.Split('.').Last();

            return new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName])
            {
                ["SensorFusedAudiologyControl"] = value,
            }.ToProdRegsUnit();
        }
    }
}
