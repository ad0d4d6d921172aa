/*
 * Prescribes the NoiseSuppression unit for one side and one program by filling twelve named
 * controls. Prescribe reads the unit spec, the side's instrument, the current program and program
 * P1, and then calls one helper per control. Most helpers follow one order: check that a
 * "...Prescription" variation exists for the instrument and program, follow the help or assistance
 * personalization rule when the PTM property asks for it, else take a mapped variant value, else
 * derive the value from P1 by a recursive call and adjust it by the current program's PTM
 * property. Instruments without the prescription variation take legacy fallback paths. Subclasses
 * supply GetNoiseReductionControl and may replace UnitMapping or the virtual helpers; all shared
 * state is the injected services and that mapping.
 */
#nullable enable

using Syrora.AudiologyService;
using Syrora.MpConfig;
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngineInterface;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;

/// <summary>
/// Base for noise-suppression prescription units. A derived class must implement
/// GetNoiseReductionControl, and it may override the mapping or any virtual helper.
/// </summary>
internal abstract class PrescribeNoiseSuppressionBase : IPrescribeUnit
{
    /// <summary>
    /// Mapping file that the default UnitMapping loads. It holds the rule tables, order rankings
    /// and variant translations used by every helper.
    /// </summary>
    protected const string XmlFilename = "NoiseSuppressionMappings.xml";
    /// <summary>
    /// All services are injected once in the constructor and are only read afterwards, so one
    /// instance carries no per-call state between Prescribe calls.
    /// </summary>
    protected readonly PrescriptionUnitPTMService PtmService;
    protected readonly IQueryVariabilityModel QueryVariabilityModel;
    protected readonly IQueryVariabilityModelUtility QueryVariabilityModelUtility;
    protected readonly IAudiogramProcessingEngineService AudiogramProcessing;
    protected readonly IQueryHardwareAbstractionModel HardwareAbstractionModel;
    protected readonly IQueryHipcModel HipcModel;
    protected readonly IQueryConstantsModel ConstantsModel;
    protected readonly IPowerCategoryProvider PowerCategoryProvider;

    /// <summary>
    /// Its result is stored under the "NoiseReductionControl" key. It is the only control whose
    /// rule is left entirely to the derived class.
    /// </summary>
    protected abstract string GetNoiseReductionControl(ClinicalPatientData clientData, HipcConfiguration instrumentId, ProgramSetup currentProgram, PreferenceData preferenceData);

    /// <summary>
    /// Created once per instance from the auto-property initializer. Every rule lookup, order
    /// ranking, range and translation in this class reads from it, so an override changes all of
    /// them at once.
    /// </summary>
    protected virtual PrescriptionUnitMapping UnitMapping { get; } = new(FittingMode.Adult, XmlFilename);
    
    protected PrescribeNoiseSuppressionBase(
        PrescriptionUnitPTMService ptmService,
        IQueryVariabilityModel queryVariabilityModel,
        IAudiogramProcessingEngineService audiogramProcessing,
        IQueryHardwareAbstractionModel hardwareAbstractionModel,
        IQueryHipcModel hipcModel,
        IQueryConstantsModel constantsModel,
        IQueryVariabilityModelUtility queryVariabilityModelUtility,
        IPowerCategoryProvider powerCategoryProvider)
    {
        PtmService = ptmService;
        QueryVariabilityModel = queryVariabilityModel;
        AudiogramProcessing = audiogramProcessing;
        HardwareAbstractionModel = hardwareAbstractionModel;
        HipcModel = hipcModel;
        ConstantsModel = constantsModel;
        QueryVariabilityModelUtility = queryVariabilityModelUtility;
        PowerCategoryProvider = powerCategoryProvider;
    }

    /// <summary>
    /// Serves as the key that selects this unit's spec from the context's UnitSpecs.
    /// </summary>
    public string ProdRegsUnitName => "NoiseSuppression";

    /// <summary>
    /// Builds the unit from the spec and assigns each control from its own helper. The helpers read
    /// only the context and the injected services, and none of them writes shared state.
    /// </summary>
    public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
    {
        // The second indexer argument is true for the four controls whose helpers return null when
        // their prescription variation is missing on the instrument.
        ProdRegsUnitWrapper unit = new(prescribeContext.UnitSpecs[ProdRegsUnitName]);

        InstrumentSelectionData instrument = prescribeContext.SideInstrument();

        HipcConfiguration instrumentId = instrument.InstrumentKey!;

        ProgramSetup currentProgram = prescribeContext.ProgramSetup;
        ClinicalPatientData clientData = prescribeContext.ClinicalPatient;
        // Program P1 serves as the reference for helpers that derive a value from the first
        // program. Single throws if the side has no P1 or more than one.
        ProgramSetup firstProgram = prescribeContext.InstrumentSelectionData.Value(prescribeContext.Side).Programs.ProgramSetups.Single(p => p.ProgramId == ProgramId.P1);

        unit["TransientNoiseReductionControl", false] = GetTransientNoiseReductionControlRule(instrumentId, prescribeContext.ClinicalPatient, prescribeContext.Side, currentProgram, firstProgram);
        unit["SilencerControl", false] = GetSilencerControl(instrumentId, currentProgram);
        unit["WindNoiseReductionControl", false] = GetWindNoiseReductionControl(instrumentId, currentProgram);
        unit["NoiseReductionAuxControl", true] = GetNoiseReductionAuxControl(instrumentId, currentProgram);
        unit["NoiseReductionControl", false] = GetNoiseReductionControl(clientData, instrumentId, currentProgram, prescribeContext.PreferenceData);
        unit["BeamFormerPattern", false] = GetBeamFormerPattern(clientData, instrumentId, currentProgram, firstProgram, prescribeContext.PreferenceData);
        unit["BeamFormerAndNoiseReductionTransition", false] = GetBeamFormerAndNoiseReductionTransitionRule(clientData, instrumentId, currentProgram, firstProgram, prescribeContext.PreferenceData);
        unit["NoiseReductionAttenuationInSimple", false] = GetNoiseReductionSimpleVariation(clientData, instrument, currentProgram, firstProgram, prescribeContext.PreferenceData);
        unit["NoiseReductionAttenuationInComplex", false] = GetNoiseReductionComplexVariation(clientData, instrument, currentProgram, firstProgram, prescribeContext.PreferenceData);
        unit["OmniDirectionalityPatterns", true] = GetOmniDirectionalityPatterns(clientData, instrumentId, currentProgram, firstProgram);
        unit["BeamformerAdaptationPerformance", true] = GetBeamformerAdaptationPerformance(clientData, instrumentId, currentProgram);
        unit["DynamicTargetLossCompensation", true] = GetDynamicTargetLossCompensation(clientData, instrumentId, currentProgram, firstProgram);

        return unit.ToProdRegsUnit();
    }

    /// <summary>
    /// Resolves the beamformer/noise-reduction transition. The newer transition variation takes
    /// precedence over the older kick-in-level variation. When neither exists, the value comes from
    /// the legacy variants or from the help-rule mapping.
    /// </summary>
    protected virtual string GetBeamFormerAndNoiseReductionTransitionRule(ClinicalPatientData clientData, HipcConfiguration instrumentId, ProgramSetup program, ProgramSetup firstProgram, PreferenceData preferenceData)
    {
        // Either variation selects the prescription path. The check below then decides which pair
        // of variation names drives the rest of it.
        if (QueryVariabilityModelUtility.ExistsVariation(QueryVariabilityModel, instrumentId, program,
                                     "PTM.BeamformerAndNoiseReductionTransitionPrescription") ||
            QueryVariabilityModelUtility.ExistsVariation(QueryVariabilityModel, instrumentId, program,
                                                      "PTM.NoiseReductionAttenuationLimitKickInLevelPrescription"))
        {
            // When both variations exist, the transition pair is used and the kick-in-level pair
            // is ignored.
            bool beamFormerAndNoiseReductionTransitionExists =
                QueryVariabilityModelUtility.ExistsVariation(QueryVariabilityModel, instrumentId, program,
                                                             "PTM.BeamformerAndNoiseReductionTransitionPrescription");
            string prodRegsVariation = beamFormerAndNoiseReductionTransitionExists
                ? "PTM.BeamformerAndNoiseReductionTransitionPrescription"
                : "PTM.NoiseReductionAttenuationLimitKickInLevelPrescription";
            string ptmVariation = beamFormerAndNoiseReductionTransitionExists
                ? "PTM.BeamformerAndNoiseReductionTransition"
                : "PTM.NoiseReductionAttenuationLimitKickInLevel";
            // The comparison with true means only an explicit true follows the rule. Any other
            // result falls through to the next step.
            if (QueryVariabilityModelUtility.HasPTMProperty(QueryVariabilityModel, instrumentId, program,
                                                            prodRegsVariation,
                                                            PTMProperty.FollowHelpRule) == true)
            {
                // The client's help-rule state is mapped to a preferred value. That value is then
                // checked against the values the PTM variation allows, using the rank order from
                // the order mapping.
                return FollowPersonalizationRule("BeamFormerAndNoiseReductionTransitionOrder",
                                                 "BeamFormerAndNoiseReductionTransitionHelpRule",
                                                 HelpRule(clientData).ToString(),
                                                 instrumentId, program, ptmVariation);
            }

            if (QueryVariabilityModelUtility.HasPTMProperty(QueryVariabilityModel, instrumentId, program,
                                                            prodRegsVariation,
                                                            PTMProperty.FollowAssistanceRule) == true)
            {
                return FollowPersonalizationRule("BeamFormerAndNoiseReductionTransitionOrder",
                                                 "BeamFormerAndNoiseReductionTransitionAssistanceRule",
                                                 AssistanceRule(clientData).ToString(), instrumentId, program,
                                                 ptmVariation);
            }

            // A directly mapped variant wins over deriving the value from P1.
            if (PtmService.TryGetMappedVariantValue(prodRegsVariation, program, UnitMapping, instrumentId,
                                                    out var prescribedValue))
                return prescribedValue!;

            // Evaluates the same rule for P1 and passes null as P1's own reference program. The
            // recursion therefore ends only if P1 resolves through one of the returns above; if it
            // does not, the nested call receives null as its program.
            var modifiedValueByReferenceValue = GetBeamFormerAndNoiseReductionTransitionRule(clientData, instrumentId,
                firstProgram, null!, preferenceData);

            // The range is ordered from least to most help. The reference value from P1 is shifted
            // or kept within this order according to the current program's PTM property.
            string[] range = {"LeastHelp", "LessHelp", "MediumHelp", "MoreHelp", "MostHelp"};
            return GetModifiedValueByReferenceValue(instrumentId, UnitMapping, program, prodRegsVariation, ptmVariation,
                                                    modifiedValueByReferenceValue, range);
        }

        // Legacy path for instruments that have neither prescription variation.
        string[] ptmVariants = QueryVariabilityModel.GetVariants(
            instrumentId.ToHearingDeviceConfiguration(),
            program.ProgramTemplate,
            "PTM.NoiseReductionAttenuationLimitKickInLevel");
        
        // The property pattern also rejects a null result from GetVariants. In that case, or when
        // the variant is not the single Medium one, the method falls through to the help-rule
        // mapping.
        if (ptmVariants is
            {
                Length: 1
            } && ptmVariants.Contains("PTM.NoiseReductionAttenuationLimitKickInLevel.Medium"))
            // As we have no overrule in the Prod Regs unit
            // we have to ensure that the value is what
            // we prescribe (MediumHelp - not HelpRule).
            // The advantage with the current solution is that
            // we have a deterministic value without having
            // implicit the knowledge about in what situation
            // we need to prescribe HelpRule or MediumHelp.
            return "MediumHelp";

        // Maps the client's help-rule state straight to a value through the mapping, with no PTM
        // validation.
        return UnitMapping["BeamFormerAndNoiseReductionTransitionHelpRule", HelpRule(clientData).ToString(),
                           0];
    }
    
    /// <summary>
    /// Resolves the attenuation for complex listening situations. It prefers the InComplex
    /// variation and falls back to the older LimitHighLevel names. Instruments of generation 7.0 or
    /// later use separate rule tables and pass a version offset to the mapped-variant lookup.
    /// </summary>
    protected virtual string GetNoiseReductionComplexVariation(
        ClinicalPatientData clientData,
        InstrumentSelectionData instrument,
        ProgramSetup program,
        ProgramSetup? firstProgram,
        PreferenceData? preferenceData)
    {
        HipcConfiguration instrumentId = instrument.InstrumentKey!;
        const string complexProdRegsVariation = "PTM.NoiseReductionAttenuationInComplexPrescription";
        // Stays 0 unless the instrument is generation 7.0 or later. It is passed only to
        // TryGetMappedVariantValue.
        var bwVersionOffset = 0;

        string prodRegsVariation = complexProdRegsVariation;
        string ptmVariation = "PTM.NoiseReductionAttenuationInComplex";

        var complexVariationExists = QueryVariabilityModelUtility.ExistsVariation(QueryVariabilityModel, instrumentId, program, complexProdRegsVariation);

        if (!complexVariationExists)
        {
            // Backward compatibility - to be able to fit older instruments with other PTM ranges
            prodRegsVariation = "PTM.NoiseReductionAttenuationLimitHighLevelPrescription";
            ptmVariation = "PTM.NoiseReductionAttenuationLimitHighLevel";
        }

        // Despite its name, this flag is true only when the InComplex variation is missing and the
        // legacy LimitHighLevel prescription variation exists.
        bool simpleVariationExists = !complexVariationExists && QueryVariabilityModelUtility.ExistsVariation(QueryVariabilityModel, instrumentId, program, prodRegsVariation);

        // Neither variation exists. The value comes from the help rule and is then checked against
        // the hardware restrictions.
        if (!complexVariationExists && !simpleVariationExists)
        {
            var valueViaFollowFitRules = FollowPersonalizationRule("NoiseReductionAttenuationInComplexOrder",
                                             "NoiseReductionAttenuationLimitHighLevelHelpRule",
                                             HelpRule(clientData).ToString(), instrumentId, program, ptmVariation);

            // Any result that the hardware restriction list for NoiseReductionAttenuationInComplex
            // does not contain is replaced by Low, and that includes a null result from the rule.
            if (!ConfigurationExtensions.GetRestrictionsForProperty(HardwareAbstractionModel, instrumentId,
                                                                    "NoiseSuppression",
                                                                    "NoiseReductionAttenuationInComplex")
                                        .Contains(valueViaFollowFitRules))
            {
                return "Low";
            }

            return valueViaFollowFitRules;
        }

        var controlOrder = "NoiseReductionAttenuationInComplexOrder";
        var helpRuleMapping = "NoiseReductionAttenuationLimitHighLevelHelpRule";
        var assistanceRuleMapping = "NoiseReductionAttenuationLimitHighLevelAssistanceRule";

        // For generation 7.0 or later, the order, help and assistance mappings switch to their
        // FromGen7 variants, and the mapped lookup is shifted by an offset of 2.
        if (instrument.IsGenerationOrLater(new Version(7, 0)))
        {
            //Available from BW version 7.0 go with specific variation
            controlOrder = "NoiseReductionAttenuationInComplexOrderFromGen7";
            helpRuleMapping = "NoiseReductionAttenuationLimitHighLevelHelpRuleFromGen7";
            assistanceRuleMapping = "NoiseReductionAttenuationLimitHighLevelAssistanceRuleFromGen7";
            bwVersionOffset = 2;
        }

        // Help rule first, then assistance rule, then the mapped variant, then the value derived
        // from P1. A change to this order changes which source wins when several apply.
        if (QueryVariabilityModelUtility.HasPTMProperty(QueryVariabilityModel, instrumentId, program, prodRegsVariation, PTMProperty.FollowHelpRule) == true)
            return FollowPersonalizationRule(controlOrder,
                                             helpRuleMapping,
                                             HelpRule(clientData).ToString(),
                                             instrumentId, program, ptmVariation);

        if (QueryVariabilityModelUtility.HasPTMProperty(QueryVariabilityModel, instrumentId, program, prodRegsVariation, PTMProperty.FollowAssistanceRule) == true)
            return FollowPersonalizationRule(controlOrder,
                                             assistanceRuleMapping,
                                             AssistanceRule(clientData).ToString(), instrumentId, program,
                                             ptmVariation);

        if (PtmService.TryGetMappedVariantValue(prodRegsVariation, program, UnitMapping, instrumentId,
                                                out var prescribedValue, bwVersionOffset))
            return prescribedValue!;

        // Derives the value from P1 by passing null as P1's reference. This only ends if P1
        // resolves through one of the earlier returns.
        var modifiedValueByReferenceValue = GetNoiseReductionComplexVariation(clientData, instrument, firstProgram!,
                                                                              null, preferenceData);
        // The range comes from the same order mapping used for the rules, sorted by rank, so
        // generation 7.0 or later instruments get their own ordering.
        string[] range = GetRange(controlOrder);
        return GetModifiedValueByReferenceValue(instrumentId, UnitMapping, program,
                                                prodRegsVariation, ptmVariation, modifiedValueByReferenceValue,
                                                range);
    }

    /// <summary>
    /// Resolves the attenuation for simple listening situations. It prefers the InSimple variation
    /// and falls back to the older LimitLowLevel names. The help rule applies both when the PTM
    /// asks for it and when no prescription variation exists at all.
    /// </summary>
    protected virtual string GetNoiseReductionSimpleVariation(
        ClinicalPatientData clientData, 
        InstrumentSelectionData instrument,
        ProgramSetup program, 
        ProgramSetup? firstProgram,
        PreferenceData? preferenceData)
    {
        HipcConfiguration instrumentId = instrument.InstrumentKey!;
        const string simpleProdRegsVariation = "PTM.NoiseReductionAttenuationInSimplePrescription";

        string prodRegsVariation = simpleProdRegsVariation;
        string ptmVariation = "PTM.NoiseReductionAttenuationInSimple";

        var simpleVariationExists = QueryVariabilityModelUtility.ExistsVariation(QueryVariabilityModel, instrumentId, program, simpleProdRegsVariation);

        if (!simpleVariationExists)
        {
            // Backward compatibility - to be able to fit older instruments with other PTM ranges
            prodRegsVariation = "PTM.NoiseReductionAttenuationLimitLowLevelPrescription";
            ptmVariation = "PTM.NoiseReductionAttenuationLimitLowLevel";
        }

        // Checked only when InSimple is missing. It then tests the legacy LimitLowLevel
        // prescription variation, which is the same name that prodRegsVariation now holds.
        var complexVariationExists = !simpleVariationExists && QueryVariabilityModelUtility.ExistsVariation(QueryVariabilityModel, instrumentId, program,
            "PTM.NoiseReductionAttenuationLimitLowLevelPrescription");

        // Read from the variation chosen above, so on older instruments the legacy variation's
        // property is used.
        var followHelpRule = QueryVariabilityModelUtility.HasPTMProperty(QueryVariabilityModel, instrumentId, program, prodRegsVariation, PTMProperty.FollowHelpRule) == true;

        var simpleVariationHelpRule = "NoiseReductionAttenuationLimitLowLevelHelpRule";
        var simpleVariationAssistanceRule = "NoiseReductionAttenuationLimitLowLevelAssistanceRule";

        if (instrument.IsGenerationOrLater(new Version(7, 0)))
        {//Available from BW version 7.0 go with specific variation
            simpleVariationHelpRule = "NoiseReductionAttenuationLimitLowLevelHelpRuleFromGen7";
            simpleVariationAssistanceRule = "NoiseReductionAttenuationLimitLowLevelAssistanceRuleFromGen7";
        }

        // Because && binds tighter than ||, the help rule is followed either when neither
        // variation exists or when the PTM property asks for it.
        if (!simpleVariationExists && !complexVariationExists || followHelpRule)
        {
            return FollowPersonalizationRule("NoiseReductionAttenuationLimitLowLevelOrder",
                                                 simpleVariationHelpRule,
                                                 HelpRule(clientData).ToString(),
                                                 instrumentId, program, ptmVariation);
        }

        if (QueryVariabilityModelUtility.HasPTMProperty(QueryVariabilityModel, instrumentId, program, prodRegsVariation, PTMProperty.FollowAssistanceRule) == true)
            return FollowPersonalizationRule("NoiseReductionAttenuationLimitLowLevelOrder",
                                             simpleVariationAssistanceRule,
                                             AssistanceRule(clientData).ToString(), instrumentId, program,
                                             ptmVariation);

        if (PtmService.TryGetMappedVariantValue(prodRegsVariation, program, UnitMapping, instrumentId,
                                                out var prescribedValue))
            return prescribedValue!;

        // Derives the value from P1 with a null reference for P1. The recursion ends only if P1
        // resolves earlier in this method.
        var modifiedValueByReferenceValue = GetNoiseReductionSimpleVariation(clientData, instrument, firstProgram!, null, preferenceData);

        // Sorted by the rank values in the InSimple order mapping.
        string[] range = GetRange("NoiseReductionAttenuationInSimpleOrder");

        return GetModifiedValueByReferenceValue(instrumentId, UnitMapping, program,
                                                prodRegsVariation, ptmVariation,
                                                modifiedValueByReferenceValue, range);
    }

    /// <summary>
    /// Picks the beamformer directionality pattern. Without the prescription variation, the pattern
    /// is inferred from the legacy directionality and adaptation-range variants. With it, the
    /// mapping is keyed by the prescribed variant's value and an optional High performance marker.
    /// </summary>
    protected virtual string GetBeamFormerPattern(ClinicalPatientData clientData,
        HipcConfiguration instrumentId,
        ProgramSetup currentProgram,
        ProgramSetup? firstProgram,
        PreferenceData? preferenceData)
    {

        HearingDeviceConfiguration hwId = instrumentId.ToHearingDeviceConfiguration();

        if (!QueryVariabilityModelUtility.ExistsVariation(QueryVariabilityModel, instrumentId, currentProgram,
            "PTM.BeamformerDirectionalityPatternPrescription"))
        {
            // The legacy variants decide the result in this order: adaptive cardioid pinna, then
            // hyper-cardioid or full directionality, then anything else.
            string[]? legacy = QueryVariabilityModel.GetVariants(hwId, currentProgram.ProgramTemplate,
                                                                  "PTM.BeamformerDirectionalityPattern");

            if (legacy is not null)
            {
                if (legacy.Contains("PTM.BeamformerDirectionalityPattern.AdaptiveCardioidPinnaInSitu"))
                {
                    string[]? legacyAdaptationPerformance = QueryVariabilityModel.GetVariants(hwId,
                        currentProgram.ProgramTemplate, "PTM.BeamformerDirLimitAdaptationRange");

                    // Gives AdaptiveDirMediumPerformance only when adaptation-range variants exist
                    // and none of them is High. A missing range or a High range gives AdaptiveDir.
                    return legacyAdaptationPerformance != null
                           && !legacyAdaptationPerformance.Contains(
                               "PTM.BeamformerDirLimitAdaptationRange.High")
                               ? "AdaptiveDirMediumPerformance"
                               : "AdaptiveDir";
                }

                if (legacy.Contains("PTM.BeamformerDirectionalityPattern.HyperCardioidInSitu")
                    || legacy.Contains("PTM.BeamformerDirectionalityPattern.AdaptiveCardioidFullDirectionalityInSitu"))
                {
                    return "FixedFullDir";
                }

                // Any other legacy variant set, including an empty one, is prescribed as
                // FixedPinna.
                return "FixedPinna"; 
            }

            // Only a missing legacy variation, where GetVariants returned null, reaches this
            // throw.
            throw new PrescriptionException(
                "GetBeamFormerPattern: Case not supported. PTM.BeamformerDirectionalityPattern MUST be available");
        }

        // Only the first prescription variant is used. The result is null if GetVariants returns
        // null or an empty set.
        var prodRegsSelector = QueryVariabilityModel.GetVariants(
            hwId,
            currentProgram.ProgramTemplate,
            "PTM.BeamformerDirectionalityPatternPrescription")?.FirstOrDefault();
        
        // BF Directionality P2-P5: relax HIPC to allow for MediumPerformance or LowPerformance to be a possible value from a BF Adaptation Performance override.
        string performance = string.Empty;
        // Performance stays empty unless the adaptation-range variation exists and contains High,
        // so Medium or Low ranges map to the plain pattern entry.
        if (QueryVariabilityModelUtility.ExistsVariation(QueryVariabilityModel, instrumentId, currentProgram, "PTM.BeamformerDirLimitAdaptationRange"))
        {
            performance = QueryVariabilityModelUtility.ContainsVariation(QueryVariabilityModel, instrumentId, currentProgram, "PTM.BeamformerDirLimitAdaptationRange", "High") ? "High" : string.Empty;
        }
        
        // The mapping is keyed by the value part of the prescribed variant name and by the
        // performance marker.
        return UnitMapping["PTM.BeamformerDirectionalityPatternPrescription", PtmStructure.Split(prodRegsSelector).Value, 0, performance];
    }

    /// <summary>
    /// Assumes the client data holds a help rule. The null-forgiving operator only silences the
    /// compiler, so a missing rule fails here when it is accessed.
    /// </summary>
    protected HelpRuleState.PossibleStates HelpRule(ClinicalPatientData clientData)
    {
        return clientData.GetPersonalizationRule<HelpRule>()!.Value.State;
    }

    /// <summary>
    /// Likewise assumes an assistance rule is present in the client data.
    /// </summary>
    protected AssistanceRuleState AssistanceRule(ClinicalPatientData clientData)
    {
        return clientData.GetPersonalizationRule<AssistanceRule>()!.State;
    }

    /// <summary>
    /// Tries the complex prescription mapping first. It then falls back to the boolean-style simple
    /// variation, where the given variant name decides the mapped value. If neither produces a
    /// value, it throws.
    /// </summary>
    protected string GetMappedVariant(
        HipcConfiguration instrumentId, 
        ProgramSetup currentProgram, 
        string complexVariation, 
        string simpleVariation, 
        string simpleVariant)
    {
        if (PtmService.TryGetMappedVariantValue(complexVariation, currentProgram, UnitMapping, instrumentId,
                                                out var prescribedValue))
            return prescribedValue!;

        if (PtmService.TryGetSimpleBooleanVariant(simpleVariation, simpleVariant, currentProgram, UnitMapping,
                                                  instrumentId, out prescribedValue))
            return prescribedValue!;

        throw new PrescriptionException(
            $"{complexVariation} or {simpleVariation} does not have a mapped value");
    }

    /// <summary>
    /// Returns the keys of an order mapping sorted by ascending rank. For example, {High:3, Low:1,
    /// Medium:2} becomes [Low, Medium, High].
    /// </summary>
    protected string[] GetRange(string rangeName)
    {
        return UnitMapping
            .GetDictionaryOfVariation<int>(rangeName, true)
            .OrderBy(pair => pair.Value)
            .Select(pair => pair.Key)
            .ToArray();
    }

    /// <summary>
    /// Maps a personalization rule state to a preferred value through ruleMappingKey. It then lets
    /// the PTM-aware search pick the allowed value, using the ranks from orderMappingKey. No adult
    /// fallback is passed, so the result is null when the variation named by prescriptionVariants
    /// does not exist or no valid value is found.
    /// </summary>
    protected string FollowPersonalizationRule(
        string orderMappingKey,
        string ruleMappingKey,
        string rule,
        HipcConfiguration instrumentId,
        ProgramSetup program,
        string prescriptionVariants)
    {
        Dictionary<string, int> restriction = UnitMapping
                                              .GetDictionaryOfVariation<int>(orderMappingKey, true);

        var followValue = UnitMapping[ruleMappingKey, rule];
        return FindPtmValidProdRegsValue(instrumentId, program, prescriptionVariants, followValue, restriction, UnitMapping)!;
    }

    /// <summary>
    /// Returns a value only when the variation exists on the instrument and program and the PTM
    /// service finds one near the preferred value. Otherwise it returns the optional fallback's
    /// result, or null.
    /// </summary>
    protected string? FindPtmValidProdRegsValue(
        HipcConfiguration instrumentId,
        ProgramSetup currentProgram,
        string variation,
        string preferredProdRegValue,
        Dictionary<string, int> range,
        PrescriptionUnitMapping unitMapping,
        Func<string>? adultPrescription = null)
    {
        if (QueryVariabilityModelUtility.ExistsVariation(QueryVariabilityModel, instrumentId, currentProgram, variation))
        {
            // Translations between PTM variant names and unit values for this variation, handed to
            // the service together with the rank dictionary.
            var complexRestriction = unitMapping.GetDictionaryOfVariation<string>(variation);
            var complexResult = PtmService.FindPtmValidProdRegsValue(instrumentId, currentProgram, variation,
                                                                     preferredProdRegValue,
                                                                     range, complexRestriction);
            if (complexResult is not null)
                return complexResult;
        }

        // The fallback delegate is invoked only when no PTM-valid value was found.
        return adultPrescription is not null
                   ? adultPrescription()
                   : null;
    }
    
    /// <summary>
    /// Adjusts a reference value, usually P1's, for the current program. It passes the prescription
    /// variation's PTM property, the program's allowed PTM variants, the variant translations and
    /// the ordered range to the shared property-based rule.
    /// </summary>
    protected string GetModifiedValueByReferenceValue(HipcConfiguration instrumentId, PrescriptionUnitMapping unitMapping, ProgramSetup program, string prescriptionVariation,
        string ptmVariation, string referenceValue, string[] range)
    {
        HearingDeviceConfiguration hearingConfigHardwareId = instrumentId.ToHearingDeviceConfiguration();
        PTMProperty property = QueryVariabilityModel.GetProperty(hearingConfigHardwareId, program.ProgramTemplate, prescriptionVariation).GetProperty();
        var ptmUnit = QueryVariabilityModel.GetVariants(hearingConfigHardwareId, program.ProgramTemplate, ptmVariation);
        var dictTranslations = unitMapping.GetDictionaryOfVariation<string>(ptmVariation);
        return PTMPropertyPrescriptionMethods.GetModifiedValueByPTMProperty(property, referenceValue, ptmUnit, dictTranslations, range);
    }
    
    /// <summary>
    /// Returns null when the prescription variation is missing. Otherwise it follows the help rule,
    /// then the assistance rule, then the mapped value, then the value derived from P1.
    /// </summary>
    private string? GetDynamicTargetLossCompensation(ClinicalPatientData clientData, HipcConfiguration instrumentId, ProgramSetup program, ProgramSetup? firstProgram)
    {
        var prodRegsDynamicTargetLossCompensation = "PTM.DynamicTargetLossCompensationPrescription";
        var ptmDynamicTargetLossCompensation = "PTM.DynamicTargetLossCompensation";

        if (QueryVariabilityModelUtility.ExistsVariation(QueryVariabilityModel, instrumentId, program, prodRegsDynamicTargetLossCompensation))
        {
            if (QueryVariabilityModelUtility.HasPTMProperty(QueryVariabilityModel, instrumentId, program, prodRegsDynamicTargetLossCompensation, PTMProperty.FollowHelpRule) == true)
            {
                return FollowPersonalizationRule("DynamicTargetLossCompensationOrder",
                                                                  "DynamicTargetLossCompensationHelpRule",
                                                                  HelpRule(clientData).ToString(), instrumentId, program, ptmDynamicTargetLossCompensation);
            }

            if (QueryVariabilityModelUtility.HasPTMProperty(QueryVariabilityModel, instrumentId, program, prodRegsDynamicTargetLossCompensation, PTMProperty.FollowAssistanceRule) == true)
            {
                return FollowPersonalizationRule("DynamicTargetLossCompensationOrder",
                                    "DynamicTargetLossCompensationAssistanceRule",
                                    AssistanceRule(clientData).ToString(), instrumentId, program, ptmDynamicTargetLossCompensation);
            }

            if (PtmService.TryGetMappedVariantValue(prodRegsDynamicTargetLossCompensation, program, UnitMapping, instrumentId, out var prescribedValue))
                return prescribedValue!;

            // P1 is evaluated with a null reference. This ends only if P1 resolves through a rule
            // or a mapped value.
            var modifiedValueByReferenceValue = GetDynamicTargetLossCompensation(clientData, instrumentId, firstProgram!, null);

            string[] range = GetRange("DynamicTargetLossCompensationOrder");

            return GetModifiedValueByReferenceValue(instrumentId, UnitMapping, program, prodRegsDynamicTargetLossCompensation, ptmDynamicTargetLossCompensation, modifiedValueByReferenceValue!, range);
        }
        return null;
    }
    
    /// <summary>
    /// Same pattern as the other derived controls, but with no assistance-rule branch. The range is
    /// a fixed list running from the enhanced omni setting to the highest pinna help.
    /// </summary>
    private string? GetOmniDirectionalityPatterns(ClinicalPatientData clientData, HipcConfiguration instrumentId, ProgramSetup program, ProgramSetup? firstProgram)
    {
        if (QueryVariabilityModelUtility.ExistsVariation(QueryVariabilityModel, instrumentId, program,
            "PTM.OmniDirectionalityPatternsPrescription"))
        {
            if (QueryVariabilityModelUtility.HasPTMProperty(QueryVariabilityModel, instrumentId, program,
                                                         "PTM.OmniDirectionalityPatternsPrescription",
                                                         PTMProperty.FollowHelpRule) == true)
                return FollowPersonalizationRule("OmniDirectionalityPatternsOrder",
                                                 "OmniDirectionalityPatternsHelpRule",
                                                 HelpRule(clientData).ToString(),
                                                 instrumentId, program, "PTM.OmniDirectionalityPatterns");

            if (PtmService.TryGetMappedVariantValue("PTM.OmniDirectionalityPatternsPrescription", program,
                                                    UnitMapping, instrumentId, out var prescribedValue))
                return prescribedValue!;

            // Derives the value from P1 with a null reference for P1, so P1 must resolve through
            // the help rule or a mapped value.
            var modifiedValueByReferenceValue = GetOmniDirectionalityPatterns(clientData, instrumentId, firstProgram!,
                                                                              null);

            string[] range =
            {
                "EnhancedOmniInSitu", "PinnaOmniLowHelp", "PinnaOmniMediumHelp", "PinnaOmniHighHelp"
            };
            return GetModifiedValueByReferenceValue(instrumentId, UnitMapping, program,
                                                      "PTM.OmniDirectionalityPatternsPrescription",
                                                      "PTM.OmniDirectionalityPatterns", modifiedValueByReferenceValue!,
                                                      range);
        }

        return null;
    }
    
    /// <summary>
    /// Returns null when the prescription variation is missing. Only the assistance rule or a
    /// mapped value can give a result, and any other case throws.
    /// </summary>
    private string GetBeamformerAdaptationPerformance(ClinicalPatientData clientData, HipcConfiguration instrumentId, ProgramSetup currentProgram)
    {
        if (!QueryVariabilityModelUtility.ExistsVariation(QueryVariabilityModel, instrumentId, currentProgram,
            "PTM.BeamformerAdaptationPerformancePrescription"))
        {
            return null!;
        }

        if (QueryVariabilityModelUtility.HasPTMProperty(QueryVariabilityModel, instrumentId, currentProgram,
                "PTM.BeamformerAdaptationPerformancePrescription", PTMProperty.FollowAssistanceRule) == true)
        {
            return FollowPersonalizationRule("BeamformerAdaptationPerformancePrescriptionOrder",
                "BeamformerAdaptationPerformancePrescriptionAssistanceRule",
                AssistanceRule(clientData).ToString(), instrumentId, currentProgram, "PTM.BeamformerAdaptationPerformance");
        }

        if (PtmService.TryGetMappedVariantValue("PTM.BeamformerAdaptationPerformancePrescription", currentProgram,
                UnitMapping, instrumentId, out var prescribe))
            return prescribe!;

        throw new PrescriptionException(
            $"{"PTM.BeamformerAdaptationPerformancePrescription"} does not have a mapped value");
    }

    /// <summary>
    /// Returns null when the aux variation is missing. When the variation exists but has no mapped
    /// value, it throws.
    /// </summary>
    private string GetNoiseReductionAuxControl(HipcConfiguration instrumentId, ProgramSetup currentProgram)
    {
        if (!QueryVariabilityModelUtility.ExistsVariation(QueryVariabilityModel, instrumentId, currentProgram,
            "PTM.NoiseReductionAuxControl"))
            return null!;

        if (PtmService.TryGetMappedVariantValue("PTM.NoiseReductionAuxControl", currentProgram,
                UnitMapping, instrumentId, out var prescribedValue))
            return prescribedValue!;

        throw new PrescriptionException($"{"PTM.NoiseReductionAuxControl"} does not have a mapped value");
    }

    /// <summary>
    /// Uses the silencer prescription mapping, or the simple silencer variation keyed by its Insitu
    /// variant.
    /// </summary>
    private string GetSilencerControl(HipcConfiguration instrumentId, ProgramSetup currentProgram)
    {
        return GetMappedVariant(
            instrumentId, 
            currentProgram, 
            "PTM.NoiseReductionMicSilencerAttenuationPrescription", 
            "PTM.NoiseReductionMicSilencerAttenuation", 
            "Insitu");
    }

    /// <summary>
    /// Uses the wind-noise prescription mapping, or the simple wind-noise variation keyed by its
    /// Off variant.
    /// </summary>
    private string GetWindNoiseReductionControl(HipcConfiguration instrumentId, ProgramSetup currentProgram)
    {
        return GetMappedVariant(
            instrumentId, 
            currentProgram, 
            "PTM.WindNoiseAttenuationPrescription", 
            "PTM.WindNoiseAttenuation", 
            "Off");
    }

    /// <summary>
    /// Resolves transient noise reduction. Without the prescription variation, a single legacy
    /// variant is mapped directly. Otherwise OnMedium is used unless the instrument is power
    /// category P1, the program uses the general template and the FVM offers three adjustable
    /// options; only that case uses the audiogram. With the prescription variation, a mapped value
    /// wins, and after that the PTM property decides between following P1 and the client's TNR
    /// rule.
    /// </summary>
    private string GetTransientNoiseReductionControlRule(HipcConfiguration instrumentId, ClinicalPatientData 
        clientData, StrictSide side, ProgramSetup program, ProgramSetup? firstProgram)
    {
        HearingDeviceConfiguration hardwareId = instrumentId.ToHearingDeviceConfiguration();

        if (!(
                QueryVariabilityModelUtility.ExistsVariation(QueryVariabilityModel, instrumentId, program, 
                    "PTM.TransientNoiseReductionPrescription")))
        {
            string[]? legacy = QueryVariabilityModel.GetVariants(hardwareId, program.ProgramTemplate,
                                                                  "PTM.TransientNoiseReduction");

            // Only exactly one legacy variant is mapped. A null or multi-variant result falls
            // through to the guards below.
            if (legacy is {Length: 1})
            {
                return UnitMapping["PTM.TransientNoiseReduction", PtmStructure.Split(legacy.Single()).Value, 0];
            }

            if (PowerCategoryProvider.GetPowerCategory(instrumentId.GetLevel(HipcModel)) != PowerCategory.P1)
                return "OnMedium";
            if (program.ProgramTemplate != "PTM.Template.General")
                return "OnMedium";
            if (QueryVariabilityModel.GetVariant(hardwareId, "FVM.TransientNoiseReduction") != "FVM.TransientNoiseReduction.Adjustable3Options")
                return "OnMedium";

            // All three guards passed, so the level comes from the client's air-conduction
            // thresholds.
            return GetTransientNoiseReductionControlFromAc(instrumentId, clientData, side, program);
        }

        if (PtmService.TryGetMappedVariantValue("PTM.TransientNoiseReductionPrescription", program, UnitMapping, instrumentId, out var prescribedValue))
            return prescribedValue!;

        var ptmValue =
            QueryVariabilityModel
                .GetProperty(hardwareId, program.ProgramTemplate, "PTM.TransientNoiseReductionPrescription")
                .GetProperty();

        switch (ptmValue)
        {
            // Re-evaluates for P1 with a null reference. If P1 itself carried FollowP1, the nested
            // call would receive null as its program.
            case PTMProperty.FollowP1:
                return GetTransientNoiseReductionControlRule(instrumentId, clientData, side, firstProgram!, null);
            case PTMProperty.FollowTNRRule:
                return
                    FollowPersonalizationRule("TransientNoiseReductionOrder",
                                              "TransientNoiseReductionTNRRule",
                                              TransientNoiseReductionRule(clientData).ToString(),
                                              instrumentId, program, "PTM.TransientNoiseReduction");
            // Any other PTM property, including the help and assistance rules, is rejected for
            // this control.
            default:
                throw new PrescriptionException(
                    $"Prescription property {ptmValue} is not allowed for Transient Noise Reduction.");
        }
    }

    /// <summary>
    /// Averages pure-tone air-conduction values between 1000 and 6000 Hz, both included, and maps
    /// the average to a level. Less hearing loss gets stronger reduction. For example, an average
    /// of 45 gives OnHigh, 50 or 60 gives OnMedium, 70 gives OnLow, and 90 or more gives Off.
    /// </summary>
    private string GetTransientNoiseReductionControlFromAc(HipcConfiguration instrumentId, ClinicalPatientData clientData,
                                                           StrictSide side, ProgramSetup program)
    {
        var settings = new AudiogramProcessingEngine.AudiogramProcessingConfiguration
        {
            ProcessingFlags = AudiogramProcessingEngine.ProcessingFlags.UsePureToneFrequenciesOnly
        };

        // The cast throws if the engine returns something other than a Spectrum. The program must
        // carry a rationale name.
        var result = (Spectrum) AudiogramProcessing.GetAC(instrumentId, clientData,
                                                          program.RationaleName!,
                                                          side, settings);

        var frequenciesAxis = RestrictFrequencyBand(result.Frequencies, 1000, 6000);
        // Average throws on an empty sequence, so the audiogram needs at least one frequency
        // inside the band.
        double avgAcInRange = result.GetValues(frequenciesAxis.ToArray()).Average();

        if (avgAcInRange < 50)
            return "OnHigh";
        if (avgAcInRange >= 50 && avgAcInRange < 70)
            return "OnMedium";
        if (avgAcInRange >= 70 && avgAcInRange < 90)
            return "OnLow";
        return "Off";
    }

    /// <summary>
    /// Filters the frequencies with inclusive bounds despite the parameter names. For example,
    /// [500, 1000, 2000, 8000] with 1000 and 6000 gives [1000, 2000]. It throws for a null array or
    /// when the lower bound is not below the upper. The filter is evaluated lazily over the given
    /// array.
    /// </summary>
    public static IEnumerable<double> RestrictFrequencyBand(double[] frequencyBand,
        double greaterThan, double lessThan)
    {
        if (frequencyBand == null)
            throw new ArgumentNullException("frequencyBand");
        if (greaterThan >= lessThan)
            throw new ArgumentException("Invalid value", "greaterThan");
        if (lessThan <= greaterThan)
            throw new ArgumentException("Invalid value", "lessThan");

        return frequencyBand.Where(f => f >= greaterThan && f <= lessThan);
    }

    /// <summary>
    /// Assumes the client data holds a transient-noise-reduction rule and returns its state, which
    /// is used as the key into the TNR rule mapping.
    /// </summary>
    private static TransientNoiseReductionRuleState TransientNoiseReductionRule(ClinicalPatientData clientData)
    {
        return ((TransientNoiseReductionRule) clientData.GetPersonalizationRule<TransientNoiseReductionRule>()!).State;
    }

}
