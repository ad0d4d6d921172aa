// using AuditorySceneAnalyzer.Utility;
using Syrora.AudiologyService;
using Syrora.MpConfig;
// using Phoenix.ApplicationService.LoggingServiceInterface;
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Composition.Utilities;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Exported as a single shared IPrescribeUnit. Each override picks the DNN or the OSN
    /// preference set of the child's age group, depending on which PTM variations the instrument
    /// and program expose, and falls back to the base prescription whenever a needed variation is
    /// absent.
    /// </summary>
    [Export(new[] { typeof(IPrescribeUnit) }, IsSingleton = true)]
    internal class PrescribeNoiseSuppressionPediatric : PrescribeNoiseSuppressionBase, IPediatricPrescribeUnit
    {
        // Resolves the pediatric age group from client and preference data at the start of each
        // override.
        private readonly IPediatricConfiguration pediatricConfiguration;

        // Pediatric mapping table built from the inherited XML file name. It supplies the help
        // rules, the preference-to-value rows and the order dictionaries used by the overrides
        // that search PTM values.
        private PrescriptionUnitMapping PediatricUnitMapping { get; } = new PrescriptionUnitMapping(FittingMode.Pediatric, XmlFilename);

        public PrescriptionProperty PrescriptionProperty { get; } = PrescriptionProperty.Pediatric;

        // All services except the pediatric configuration go straight to the base class; the
        // configuration is kept here for the age-group lookups.
        [ImportingConstructor]
        public PrescribeNoiseSuppressionPediatric(PrescriptionUnitPTMService ptmService, IQueryVariabilityModelUtility queryVariabilityModelUtility, IQueryVariabilityModel queryVariabilityModel, IAudiogramProcessingEngineService audiogramProcessing, IQueryHardwareAbstractionModel hardwareAbstractionModel, IPediatricConfiguration pediatricConfiguration, IQueryHipcModel hipcModel, IQueryConstantsModel constantsModel, IPowerCategoryProvider powerCategoryProvider)
            : base(ptmService, queryVariabilityModel, audiogramProcessing, hardwareAbstractionModel, hipcModel, constantsModel, queryVariabilityModelUtility, powerCategoryProvider)
        {
            this.pediatricConfiguration = pediatricConfiguration;
        }

        protected override string GetBeamFormerAndNoiseReductionTransitionRule(ClinicalPatientData clientData, HipcConfiguration instrumentId, ProgramSetup program, ProgramSetup firstProgram, PreferenceData preferenceData)
        {
            // The DNN pair is tried first. The existence check uses the Prescription name, but the
            // value search targets the companion name without that suffix.
            string attenuationLimitKickInLevelPrescription = "PTM.BeamformerAndNoiseReductionTransitionPrescription";
            string attenuationLimitKickInLevelVariation = "PTM.BeamformerAndNoiseReductionTransition";
            PediatricAgeGroup pediatricAgeGroup = pediatricConfiguration.GetPediatricAgeGroup(clientData, preferenceData);
            var ageGroupPreference = pediatricAgeGroup.DnnPreferences;
            // If the DNN prescription variation is missing, switch to the attenuation-limit
            // kick-in pair and to the OSN preferences of the same age group.
            if (!QueryVariabilityModelUtility.ExistsVariation(QueryVariabilityModel, instrumentId, program, attenuationLimitKickInLevelPrescription))
            {
                attenuationLimitKickInLevelPrescription = "PTM.NoiseReductionAttenuationLimitKickInLevelPrescription";
                attenuationLimitKickInLevelVariation = "PTM.NoiseReductionAttenuationLimitKickInLevel";
                ageGroupPreference = pediatricAgeGroup.OsnPreferences;
            }

            // With neither prescription variation present, the base rule is returned and no
            // pediatric mapping is read.
            if (!QueryVariabilityModelUtility.ExistsVariation(QueryVariabilityModel, instrumentId, program, attenuationLimitKickInLevelPrescription))
            {
                return base.GetBeamFormerAndNoiseReductionTransitionRule(clientData, instrumentId, program, firstProgram, preferenceData);
            }

            // The help rule maps the age group's directionality level, as text, to the preferred
            // value; the order dictionary supplies the order values handed to the search.
            var ageGroupRule = PediatricUnitMapping.GetDictionaryOfVariation<string>("BeamFormerAndNoiseReductionTransitionHelpRule", true);
            var innerAgeGroupOrderedValues = PediatricUnitMapping.GetDictionaryOfVariation<int>("NoiseReductionAttenuationLimitKickInLevelOrder", true);

            // The base rule is passed as a delegate, so it is evaluated only if
            // FindPtmValidProdRegsValue invokes it.
            return FindPtmValidProdRegsValue(instrumentId, program, attenuationLimitKickInLevelVariation, ageGroupRule[ageGroupPreference.DirectionalityLevel.ToString()], innerAgeGroupOrderedValues, PediatricUnitMapping, () => base.GetBeamFormerAndNoiseReductionTransitionRule(clientData, instrumentId, program, firstProgram, preferenceData));
        }

        protected override string GetNoiseReductionComplexVariation(ClinicalPatientData clientData, InstrumentSelectionData instrument, ProgramSetup program, ProgramSetup firstProgram, PreferenceData preferenceData)
        {
            var instrumentId = instrument.InstrumentKey;
            // On the DNN path this one name serves as both the existence check and the search
            // target.
            var noiseReductionAttenuationLimitHighLevelPrescription = "PTM.NoiseReductionAttenuationInComplex";
            var exists = QueryVariabilityModelUtility.ExistsVariation(QueryVariabilityModel, instrumentId, program, noiseReductionAttenuationLimitHighLevelPrescription);
            PediatricAgeGroup pediatricAgeGroup = pediatricConfiguration.GetPediatricAgeGroup(clientData, preferenceData);
            var ageGroupPreference = pediatricAgeGroup.DnnPreferences;
            var ageGroupModerateAbility = "PreferenceToNoiseReductionComplexVariationDnn";

            // On the OSN path the search target, the preferences and the mapping row all switch
            // together, so they always come from the same family.
            if (!exists)
            {
                noiseReductionAttenuationLimitHighLevelPrescription = "PTM.NoiseReductionAttenuationLimitHighLevel";
                ageGroupPreference = pediatricAgeGroup.OsnPreferences;
                ageGroupModerateAbility = "PreferenceToNoiseReductionComplexVariation";
            }

            // The OSN path also needs the high-level Prescription variation, and without it the
            // base complex variation is used; the DNN path skips this check.
            if (!exists && !QueryVariabilityModelUtility.ExistsVariation(QueryVariabilityModel, instrumentId, program, "PTM.NoiseReductionAttenuationLimitHighLevelPrescription"))
            {
                return base.GetNoiseReductionComplexVariation(clientData, instrument, program, firstProgram, preferenceData);
            }

            var ageGroupOrderFromGen7 = "NoiseReductionAttenuationLimitHighLevelOrder";
            // For instruments of generation 7.0 or later, both the order dictionary and the
            // mapping row switch to their FromGen7 names. The row change applies on either path
            // and replaces whichever row was chosen above.
            if (instrument.IsGenerationOrLater(new Version(7, 0)))
            {
                ageGroupOrderFromGen7 = "NoiseReductionAttenuationLimitHighLevelOrderFromGen7";
                ageGroupModerateAbility = "PreferenceToNoiseReductionComplexVariationDnnFromGen7";
            }

            var innerAgeGroupOrderedValues = PediatricUnitMapping.GetDictionaryOfVariation<int>(ageGroupOrderFromGen7, true);
            // Formatted with the invariant culture so the column key text does not depend on the
            // machine's regional settings.
            var userNoiseReduction = ageGroupPreference.NoiseReductionAtHighExternalSoundLevel.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // Two-key lookup: the row is the chosen preference row and the column is the user's
            // high-level noise reduction setting as text. The result is the preferred value handed
            // to the search.
            var maxAttenuation = PediatricUnitMapping[ageGroupModerateAbility, userNoiseReduction];

            return FindPtmValidProdRegsValue(instrumentId, program, noiseReductionAttenuationLimitHighLevelPrescription, maxAttenuation, innerAgeGroupOrderedValues, PediatricUnitMapping, () => base.GetNoiseReductionComplexVariation(clientData, instrument, program, firstProgram, preferenceData));
        }

        protected override string GetNoiseReductionSimpleVariation(ClinicalPatientData clientData, InstrumentSelectionData instrument, ProgramSetup program, ProgramSetup firstProgram, PreferenceData preferenceData)
        {
            var instrumentId = instrument.InstrumentKey;
            // Uses the same DNN/OSN selection as the complex variation but has no
            // generation-specific branch, so the low-level order dictionary is fixed.
            var noiseReductionAttenuationLimitLowLevelPrescription = "PTM.NoiseReductionAttenuationInSimple";
           
            PediatricAgeGroup pediatricAgeGroup = pediatricConfiguration.GetPediatricAgeGroup(clientData, preferenceData);
            var ageGroupPreference = pediatricAgeGroup.DnnPreferences;

            var ageGroupModerateAbility = "PreferenceToNoiseReductionSimpleVariationDnn";
            var exists = QueryVariabilityModelUtility.ExistsVariation(QueryVariabilityModel, instrumentId, program, noiseReductionAttenuationLimitLowLevelPrescription);
            if (!exists)
            {
                noiseReductionAttenuationLimitLowLevelPrescription = "PTM.NoiseReductionAttenuationLimitLowLevel";
                ageGroupPreference = pediatricAgeGroup.OsnPreferences;
                ageGroupModerateAbility = "PreferenceToNoiseReductionSimpleVariation";
            }

            // Only the OSN path requires the low-level Prescription variation; without it the base
            // simple variation is returned.
            if (!exists && !QueryVariabilityModelUtility.ExistsVariation(QueryVariabilityModel, instrumentId, program, "PTM.NoiseReductionAttenuationLimitLowLevelPrescription"))
            {
                return base.GetNoiseReductionSimpleVariation(clientData, instrument, program, firstProgram, preferenceData);
            }

            // Column key for the low-level row, formatted invariantly for the same reason as the
            // high-level key.
            var userNoiseReduction = ageGroupPreference.NoiseReductionAtLowExternalSoundLevel.ToString(System.Globalization.CultureInfo.InvariantCulture);
            var maxAttenuation = PediatricUnitMapping[ageGroupModerateAbility, userNoiseReduction];

            var innerAgeGroupOrderedValues = PediatricUnitMapping.GetDictionaryOfVariation<int>("NoiseReductionAttenuationLimitLowLevelOrder", true);

            return FindPtmValidProdRegsValue(instrumentId, program, noiseReductionAttenuationLimitLowLevelPrescription, maxAttenuation, innerAgeGroupOrderedValues, PediatricUnitMapping, () => base.GetNoiseReductionSimpleVariation(clientData, instrument, program, firstProgram, preferenceData));
        }

        protected override string GetNoiseReductionControl(ClinicalPatientData clientData, HipcConfiguration instrumentId, ProgramSetup currentProgram, PreferenceData preferenceData)
        {
            PediatricAgeGroup pediatricAgeGroup = pediatricConfiguration.GetPediatricAgeGroup(clientData, preferenceData);
            var attenuationInSimple = QueryVariabilityModelUtility.ExistsVariation(QueryVariabilityModel, instrumentId, currentProgram, "PTM.NoiseReductionAttenuationInSimple");
            // Here the simple-attenuation variation alone decides between DNN and OSN preferences,
            // and the boolean preference becomes "On" or "Off".
            var ageGroupPreference = attenuationInSimple ? pediatricAgeGroup.DnnPreferences : pediatricAgeGroup.OsnPreferences;

            var onOrOff = ageGroupPreference.NoiseReduction ? "On" : "Off";
            // If the preferred state is not an available PTM.NoiseReduction variant, the opposite
            // state is returned without being checked. For example, preference true with "On"
            // unavailable gives "Off".
            if (PtmService.IsVariantAvailable("PTM.NoiseReduction", onOrOff, currentProgram, instrumentId))
            {
                return onOrOff;
            }

            return onOrOff == "On" ? "Off" : "On";
        }

        protected override string GetBeamFormerPattern(ClinicalPatientData clientData, HipcConfiguration instrumentId, ProgramSetup currentProgram, ProgramSetup firstProgram, PreferenceData preferenceData)
        {
            PediatricAgeGroup pediatricAgeGroup = pediatricConfiguration.GetPediatricAgeGroup(clientData, preferenceData);
            var ageGroupPreference = pediatricAgeGroup.DnnPreferences;
            var ageGroupClientModerateAbility = "PreferenceToBeamFormerPatternDnn";

            // Presence of the simple-attenuation variation selects the DNN preferences and row;
            // its absence selects OSN.
            var attenuationInSimple = QueryVariabilityModelUtility.ExistsVariation(QueryVariabilityModel, instrumentId, currentProgram, "PTM.NoiseReductionAttenuationInSimple");
            if (!attenuationInSimple)
            {
                ageGroupPreference = pediatricAgeGroup.OsnPreferences;
                ageGroupClientModerateAbility = "PreferenceToBeamFormerPattern";
            }

            if (!QueryVariabilityModelUtility.ExistsVariation(QueryVariabilityModel, instrumentId, currentProgram, "PTM.BeamformerDirectionalityPatternPrescription"))
            {
                //fallback old approach
                return base.GetBeamFormerPattern(clientData, instrumentId, currentProgram, firstProgram, preferenceData);
            }

            var defaultBeamFormerPrescription = "PTM.BeamformerDirLimitAdaptationRange";
            // Whether the adaptation-range variation exists decides whether the NoRestrictions
            // branch below can run.
            var variationExists = QueryVariabilityModelUtility.ExistsVariation(QueryVariabilityModel, instrumentId, currentProgram, defaultBeamFormerPrescription);
            if (!variationExists)
            {
                defaultBeamFormerPrescription = "PTM.BeamformerDirectionalityPattern";
            }

            // The preferred pattern comes from the mapping row, keyed by the name of the
            // directionality state.
            var userDir = PediatricUnitMapping[ageGroupClientModerateAbility, ageGroupPreference.DirectionalityOpenSoundNavigator.ToString()];

            //Except when DnN and mapping does not exist, fallback to old mapping
            var beamformerVariationName = "PTM.BeamformerDirectionalityPattern";
            // Only when the adaptation-range variation exists and the state is NoRestrictions does
            // the search target switch to the adaptation range. Every other case keeps the
            // directionality-pattern name.
            if (variationExists && ageGroupPreference.DirectionalityOpenSoundNavigator == DirectionalityRuleState.PossibleStates.NoRestrictions)
            {
                beamformerVariationName = defaultBeamFormerPrescription;
                
                // Variants are read for the directionality pattern of the program template. If
                // none contains AdaptiveCardioidPinnaInSitu, the base pattern is returned instead
                // of searching the adaptation range.
                var variants = QueryVariabilityModel.GetVariants(instrumentId.ToHearingDeviceConfiguration(), currentProgram.ProgramTemplate, "PTM.BeamformerDirectionalityPattern");
                if (!variants.Any(variant => variant.Contains("AdaptiveCardioidPinnaInSitu")))
                {
                    return base.GetBeamFormerPattern(clientData, instrumentId, currentProgram, firstProgram, preferenceData);
                }
            }
            
            // The order key is built from the state name, so NoRestrictions gives
            // "PrioritizedDir.NoRestrictions"; invariant formatting keeps it culture independent.
            var ageGroupInnerOrderAbility = FormattableString.Invariant($"PrioritizedDir.{ageGroupPreference.DirectionalityOpenSoundNavigator}");

            var innerAgeGroupOrderedValues = PediatricUnitMapping.GetDictionaryOfVariation<int>(ageGroupInnerOrderAbility, true);

            return FindPtmValidProdRegsValue(instrumentId, currentProgram, beamformerVariationName, userDir, innerAgeGroupOrderedValues, PediatricUnitMapping, () => base.GetBeamFormerPattern(clientData, instrumentId, currentProgram, firstProgram, preferenceData));
        }
    }
}
