/*
 * Concrete noise suppression unit that passes all its dependencies to
 * PrescribeNoiseSuppressionBase and supplies only the noise reduction control value.
 */
using Syrora.AudiologyService;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeNoiseSuppression : PrescribeNoiseSuppressionBase
    {
        /// <summary>
        /// Every injected service goes to the base constructor; this class keeps no fields of its
        /// own.
        /// </summary>
        [ImportingConstructor]
        public PrescribeNoiseSuppression(PrescriptionUnitPTMService ptmService, IQueryVariabilityModel queryVariabilityModel, IAudiogramProcessingEngineService audiogramProcessing, IQueryHardwareAbstractionModel hardwareAbstractionModel, IQueryHipcModel hipcModel, IQueryConstantsModel constantsModel, IQueryVariabilityModelUtility queryVariabilityModelUtility, IPowerCategoryProvider powerCategoryProvider)
            : base(ptmService, queryVariabilityModel, audiogramProcessing, hardwareAbstractionModel, hipcModel, constantsModel, queryVariabilityModelUtility, powerCategoryProvider)
        {
        }

        /// <summary>
        /// Hands GetMappedVariant the prescription path, the plain noise reduction path and the
        /// value On, then returns its result unchanged.
        /// </summary>
        protected override string GetNoiseReductionControl(ClinicalPatientData clientData, HipcConfiguration instrumentId, ProgramSetup currentProgram, PreferenceData preferenceData)
        {
            return GetMappedVariant(instrumentId, currentProgram, "PTM.NoiseReductionPrescription", "PTM.NoiseReduction", "On");
        }
    }
}
