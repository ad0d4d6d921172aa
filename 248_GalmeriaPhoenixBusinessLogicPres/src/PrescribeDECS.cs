/*
 * Builds the "DECS" prescription unit with a CompressionRelax and a GainRelax field, both taken
 * from variability model variants for the instrument and program template. Gain relax either
 * follows the patient's GainRelaxRule, matched by ptmService against the variants the product
 * offers, or uses the fixed prescription variant. A missing compression relax variant defaults to
 * "Off", but a missing gain relax value throws a PrescriptionException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Syrora.AudiologyService;
using Syrora.MpConfig;


using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;


namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeDECS : IPrescribeUnit
    {
        private readonly IQueryVariabilityModel variabilityModel;
        private readonly IQueryVariabilityModelUtility variabilityModelUtility;

        private readonly PrescriptionUnitPTMService ptmService;

        [ImportingConstructor]
        public PrescribeDECS(IQueryVariabilityModel variabilityModel, IQueryVariabilityModelUtility variabilityModelUtility, PrescriptionUnitPTMService ptmService)
        {
            this.variabilityModel = variabilityModel;
            this.variabilityModelUtility = variabilityModelUtility;
            this.ptmService = ptmService;
        }

        /// <inheritdoc />
        public string ProdRegsUnitName => "DECS";

        /// <inheritdoc />
        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            var programSetup = prescribeContext.ProgramSetup;
            var hipcConfiguration = prescribeContext.InstrumentSelectionData.Value(prescribeContext.Side).InstrumentKey;
            // Only the last dot-separated segment is kept; the null-conditional call turns a
            // missing variant into null, which the unit then writes as "Off".
            var compressionRelax = variabilityModel.GetVariant(hipcConfiguration.ToHearingDeviceConfiguration(), programSetup.ProgramTemplate, "PTM.DECSCompressionRelaxPrescription")?.Split('.').Last();
            var gainRelax = CalculateGainRelax(hipcConfiguration, prescribeContext.ClinicalPatient, programSetup);
            // Unlike compression relax, gain relax has no default, so a null from either branch of
            // CalculateGainRelax stops the prescription here.
            if (gainRelax == null)
            {
                throw new PrescriptionException(FormattableString.Invariant($"could not find variant for gain relax with program template: {programSetup.ProgramTemplate} and product model: {hipcConfiguration.ProductModel()}"));
            }

            return new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName])
            {
                ["CompressionRelax", false] = compressionRelax ?? "Off",
                ["GainRelax", false] = gainRelax
            }.ToProdRegsUnit();
        }

        private string CalculateGainRelax(HipcConfiguration instrumentId, ClinicalPatientData clientData, ProgramSetup program)
        {
            // The rule-following branch runs only when the program's gain relax prescription
            // property is FollowGainRelaxRule; any result other than true takes the fixed-variant
            // branch.
            var hasGainRelaxRule = variabilityModelUtility.HasPTMProperty(variabilityModel, instrumentId, program, "PTM.DECSGainRelaxPrescription", PTMProperty.FollowGainRelaxRule);
            var productModel = instrumentId.ToHearingDeviceConfiguration();
            if (hasGainRelaxRule == true)
            {
                var ruleValue = clientData.GetPersonalizationRule<GainRelaxRule>().State;
                // The map ranks the state names from Off to Maximum as 0 to 3 and is handed to
                // FindValidProdRegsValue together with the rule state and the offered variants.
                var valueMap = new Dictionary<string, int>
                {
                    ["Off"] = 0,
                    ["Minimum"] = 1,
                    ["Medium"] = 2,
                    ["Maximum"] = 3
                };
                // Variant names are cut to their last segment so they use the same words as the
                // map keys and the rule state's ToString.
                var variants = variabilityModel.GetVariants(productModel, program.ProgramTemplate, "PTM.DECSGainRelax").Select(variant => variant.Split('.').Last()).ToArray();
                return ptmService.FindValidProdRegsValue(ruleValue.ToString(), variants, valueMap);
            }
            else
            {
                var singleValue = variabilityModel.GetVariant(productModel, program.ProgramTemplate, "PTM.DECSGainRelaxPrescription");
                // A missing variant gives null here, which Prescribe turns into the exception.
                return singleValue?.Split('.').Last();
            }
        }
    }
}
