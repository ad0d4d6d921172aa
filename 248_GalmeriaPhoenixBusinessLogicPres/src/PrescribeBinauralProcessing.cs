/*
 * Prescribes the BinauralProcessing unit from program template variations of the side's
 * instrument. Compression coordination is enabled when the BinauralCompression variation contains
 * On or OnHighFreq. Noise management first uses the BinauralNoiseManagementPrescription variant
 * and, only when none is defined, falls back to whether the older BinauralNoiseManagement
 * variation contains Off.
 */
using Syrora.MpConfig;
using Syrora.AudiologyService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeBinauralProcessing : IPrescribeUnit
    {
        protected readonly IQueryVariabilityModel QueryVariabilityModel;
        private readonly IPediatricConfiguration pediatricConfiguration;
        protected readonly IQueryVariabilityModelUtility queryVariabilityModelUtility;

        [ImportingConstructor]
        public PrescribeBinauralProcessing(
            IQueryVariabilityModel queryVariabilityModel,
            IQueryVariabilityModelUtility queryVariabilityModelUtility,
            IPediatricConfiguration pediatricConfiguration)
        {
            QueryVariabilityModel = queryVariabilityModel;
            this.queryVariabilityModelUtility = queryVariabilityModelUtility;
            this.pediatricConfiguration = pediatricConfiguration;
        }

        public string ProdRegsUnitName => "BinauralProcessing";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            var instrumentId = prescribeContext.InstrumentSelectionData.Value(prescribeContext.Side).InstrumentKey;

            // Only the virtual noise-management method receives the age group; the base
            // implementation ignores it, while the pediatric subclass bases its decision on it.
            var pediatricAgeGroup = pediatricConfiguration.GetPediatricAgeGroup(prescribeContext.ClinicalPatient, prescribeContext.PreferenceData);
            return new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName])
            {
                ["BinauralCompressionCoordination", false] = BinauralCompressionCoordination(instrumentId, prescribeContext.ProgramSetup),
                ["BinauralNoiseManagement", false] = BinauralNoiseManagementV3(instrumentId, prescribeContext.ProgramSetup, pediatricAgeGroup)
            }.ToProdRegsUnit();
        }

        /// <summary>
        /// Either listed variation enables coordination; anything else disables it.
        /// </summary>
        private string BinauralCompressionCoordination(HipcConfiguration instrumentId, ProgramSetup programSetup)
        {
            var variationResult = queryVariabilityModelUtility.ContainsVariation(
                QueryVariabilityModel, instrumentId, programSetup, "PTM.BinauralCompression", "On", "OnHighFreq");
            if (!variationResult)
                return "Disable";
            return "Enable";
        }

        protected virtual string BinauralNoiseManagementV3(HipcConfiguration instrumentId, ProgramSetup programSetup, PediatricAgeGroup pediatricAgeGroup)
        {
            var ptmVariant = QueryVariabilityModel.GetVariant(instrumentId.ToHearingDeviceConfiguration(), programSetup.ProgramTemplate,
                "PTM.BinauralNoiseManagementPrescription");

            // A null or empty variant means the template defines no prescription variant, so the
            // V2 rule decides.
            if (string.IsNullOrEmpty(ptmVariant))
                return BinauralNoiseManagementV2(instrumentId, programSetup);

            switch (ptmVariant)
            {
                case "PTM.BinauralNoiseManagementPrescription.On":
                    return "Enable";
                case "PTM.BinauralNoiseManagementPrescription.Off":
                    return "Disable";
                default:
                    // Any variant other than On or Off is rejected with a PrescriptionException
                    // rather than mapped to a default.
                    throw new PrescriptionException($"BinauralNoiseManagement variant returned not valid!");
            }
        }

        /// <summary>
        /// Inverted check: noise management stays enabled unless the variation explicitly contains
        /// Off.
        /// </summary>
        private string BinauralNoiseManagementV2(HipcConfiguration instrumentId, ProgramSetup programSetup)
        {
            var variationResult = queryVariabilityModelUtility.ContainsVariation(
                QueryVariabilityModel, instrumentId, programSetup, "PTM.BinauralNoiseManagement", "Off");
            if (!variationResult)
                return "Enable";
            return "Disable";
        }
    }
}
