/*
 * Pediatric form of the binaural processing prescription: it reuses the base unit layout and
 * replaces only the noise management decision, marking its unit with the Pediatric prescription
 * property.
 */
using Syrora.AudiologyService;
using Syrora.MpConfig;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeBinauralProcessingPediatric : PrescribeBinauralProcessing, IPediatricPrescribeUnit
    {
        public PrescriptionProperty PrescriptionProperty { get; } = PrescriptionProperty.Pediatric;

        [ImportingConstructor]
        public PrescribeBinauralProcessingPediatric(
            IQueryVariabilityModel queryVariabilityModel,
            IQueryVariabilityModelUtility queryVariabilityModelUtility,
            IPediatricConfiguration pediatricConfiguration)
            : base(queryVariabilityModel, queryVariabilityModelUtility, pediatricConfiguration)
        {
        }

        /// <summary>
        /// Checks whether the BinauralNoiseManagement variation contains the value matching the age
        /// group's SpatialNoiseReduction (On when true, Off when false). On a match, that flag
        /// decides Enable or Disable; otherwise the base variant-driven rule runs. Example:
        /// SpatialNoiseReduction false and a variation containing Off give Disable.
        /// </summary>
        protected override string BinauralNoiseManagementV3(HipcConfiguration instrumentId, ProgramSetup programSetup, PediatricAgeGroup pediatricAgeGroup)
        {
            var variationResult = queryVariabilityModelUtility.ContainsVariation(
                QueryVariabilityModel, instrumentId, programSetup, "PTM.BinauralNoiseManagement", pediatricAgeGroup.SpatialNoiseReduction ? "On" : "Off");
            if (variationResult)
            {
                if (!pediatricAgeGroup.SpatialNoiseReduction)
                {
                    return "Disable";
                }

                return "Enable";
            }

            return base.BinauralNoiseManagementV3(instrumentId, programSetup, pediatricAgeGroup);
        }
    }
}
