namespace Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
using System.Collections.Generic;
using Syrora.AudiologyService;
using Galmeria.Phoenix;

/// <summary>
/// Public interface to the AudiogramProcessingEngine
/// </summary>
public interface IAudiogramProcessingEngineService
{
    /// <summary>
    /// Gets measured and validated audiograms
    /// </summary>
    /// <param name="clinicalPatient">Patient info for validity time</param>
    /// <param name="side">Left, Right or Both.</param>
    AudiogramSet GetMeasuredValidatedAudiograms(ClinicalPatientData clinicalPatient, StrictSide side);

    /// <summary>
    /// Get AC audiogram for clinical purposes. Default processing style. i.e. remove reversed threshold shift if any in the case of UseInSituValues set true
    /// </summary>
    /// <param name="hipcConfiguration">Coming from input configuration</param>
    /// <param name="clinicalPatient">patient data for this calc.</param>
    /// <param name="rationaleName">can be null. Get rationale specific configurations of cause</param>
    /// <param name="side">side to make. Left, Right or Both</param>
    /// <param name="configuration">configuration on how to deal with huge amounts of cases</param>
    Audiogram GetAC(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side, AudiogramProcessingConfiguration configuration = null);

    /// <summary>
    /// Get BC audiogram for clinical purposes
    /// </summary>
    Audiogram GetBC(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side, AudiogramProcessingConfiguration configuration = null);

    /// <summary>
    /// Get BC sensorineural audiogram
    /// </summary>
    /// <param name="hipcConfiguration">Coming from input configuration</param>
    /// <param name="clinicalPatient">patient data for this calc.</param>
    /// <param name="rationaleName">can be null. Get rationale specific configurations of cause</param>
    /// <param name="side">side to make. Left, Right or Both</param>
    /// <param name="configuration">configuration on how to deal with huge amounts of cases</param>
    Audiogram GetBCSensorineural(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side, AudiogramProcessingConfiguration configuration = null);

    /// <summary>
    /// Get UCL audiogram for clinical purposes. Default processing style. i.e. remove reversed threshold shift if any in the case of UseInSituValues set true
    /// </summary>
    /// <param name="hipcConfiguration">Coming from input configuration</param>
    /// <param name="clinicalPatient">patient data for this calc.</param>
    /// <param name="rationaleName">can be null. Get rationale specific configurations of cause</param>
    /// <param name="side">side to make. Left, Right or Both</param>
    /// <param name="configuration">configuration on how to deal with huge amounts of cases</param>
    Audiogram GetUCL(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side, AudiogramProcessingConfiguration configuration = null);

    /// <summary>
    /// Get UCL audiogram not corrected
    /// </summary>
    /// <param name="hipcConfiguration">Coming from input configuration</param>
    /// <param name="clinicalPatient">patient data for this calc.</param>
    /// <param name="rationaleName">can be null. Get rationale specific configurations of cause</param>
    /// <param name="side">side to make. Left, Right or Both</param>
    /// <param name="configuration">configuration on how to deal with huge amounts of cases</param>
    Audiogram GetNonCorrectedUCL(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side, AudiogramProcessingConfiguration configuration = null);

    /// <summary>
    /// Get UCL Audiogram corrected with BCSensorineural (if configured)
    /// </summary>
    /// <param name="hipcConfiguration">Coming from input configuration</param>
    /// <param name="clinicalPatient">patient data for this calc.</param>
    /// <param name="rationaleName">can be null. Get rationale specific configurations of cause</param>
    /// <param name="side">side to make. Left, Right or Both</param>
    /// <param name="configuration">configuration on how to deal with huge amounts of cases</param>
    Audiogram GetUCLSensorineural(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side, AudiogramProcessingConfiguration configuration = null);

    /// <summary>
    /// Similar to GetMCL + no correction related to masking corrections. E.g. Ensure left and right using the same masking threshold. No corrections to e.g. avoid overlap when comparing audiogram shape to profile curve.
    /// Get notched MCL i.e. strange shaped MCL not corrected for raw masking and into ear masking. 
    /// Uses Sensoplex in situ curves when applicable.
    /// </summary>
    /// <param name="hipcConfiguration">Coming from input configuration</param>
    /// <param name="clinicalPatient">patient data for this calc.</param>
    /// <param name="rationaleName">can be null. Get rationale specific configurations of cause</param>
    /// <param name="side">side to make. Left, Right or Both</param>
    /// <param name="configuration">configuration on how to deal with huge amounts of cases or example to use Sensoplex in Situ audiogram</param>
    Audiogram GetNonCorrectedMCLLow(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side, AudiogramProcessingConfiguration configuration = null);

    /// <summary>
    /// Similar to GetMCL + no correction related to masking corrections. E.g. Ensure left and right using the same masking threshold. No corrections to e.g. avoid overlap when comparing audiogram shape to profile curve.
    /// Get notched MCL i.e. strange shaped MCL not corrected for raw masking and into ear masking. 
    /// Uses Sensoplex in situ curves when applicable.
    /// </summary>
    /// <param name="hipcConfiguration">Coming from input configuration</param>
    /// <param name="clinicalPatient">patient data for this calc.</param>
    /// <param name="rationaleName">can be null. Get rationale specific configurations of cause</param>
    /// <param name="side">side to make. Left, Right or Both</param>
    /// <param name="configuration">configuration on how to deal with huge amounts of cases or example to use Sensoplex in Situ audiogram</param>
    Audiogram GetNonCorrectedMCLHigh(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side, AudiogramProcessingConfiguration configuration = null);

    /// <summary>
    /// Similar to GetMCL 
    /// </summary>
    Audiogram GetNonCorrectedMCL(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side, AudiogramProcessingConfiguration configuration = null);

    /// <summary>
    /// To extract the relevant conductional component of the AC. 
    /// This method will be calculating the conductional component by subtracting sensorineural component.
    /// If fixed conductive value exists already it will be prolonged to 8kHz.
    /// </summary>
    Spectrum GetConductionalComponent(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side, AudiogramProcessingConfiguration configuration = null);

    /// <summary>
    /// To extract the relevant conductional component of the AC. 
    /// This method will be calculating the conductional component by subtracting sensorineural component.
    /// If fixed conductive value exists already it will be prolonged to 8kHz.
    /// </summary>
    Spectrum GetConductionalComponent(Audiogram acProcessed, Audiogram bcSensorineural);

    /// <summary>
    /// Get severity as an enum value in the string format for (Left, Right, Both) or single if strictSide specified
    /// </summary>
    /// <param name="clinicalPatient">Clinical patient to determine severity from. It will be the avg AC threshold 4k and 8k (if 8k exists otherwise 2k and 4k)</param>
    /// <param name="instrumentSelectionData">Optional instrument candidacy data. Instrument candidacy data defines a side based mini/behind/receiver specification for how to calculate severity</param>
    string GetSeverity(ClinicalPatientData clinicalPatient, Sideable<InstrumentSelectionData> instrumentSelectionData = null);

    /// <summary>
    /// Get severity as an enum value in the string format for (Left, Right, Both) or single if strictSide specified
    /// </summary>
    /// <param name="hipcConfiguration">Coming from input configuration</param>
    /// <param name="clinicalPatient">Clinical patient to determine severity from</param>
    /// <param name="rationaleName">Rationale name for determining SEVERITY_4K or SEVERITY_512 tag is to be used for determining severity</param>
    /// <param name="side">The side used for determining severity</param>
    string GetMonauralSeverity(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side);

    /// <summary>
    /// Get enum value in string format for audiogram shape for strictSide.
    /// Calculation is made for the actual strictSide.
    /// If side is both then instrumentSelectionData is needed on same form as every other ip.
    /// </summary>
    /// <param name="strictSide">What side to determine audio shape for</param>
    /// <param name="hipcConfigurations">To look up configurations</param>
    /// <param name="acAudiogram">AC audiogram to determine shape based on</param>
    /// <param name="bcAudiogram">BC audiogram to determine shape based on</param>
    /// <param name="uclAudiogram">UCL audiogram to determine shape based on</param>
    string GetAudiogramShape(StrictSide strictSide, Sideable<HipcConfiguration> hipcConfigurations, Sideable<Audiogram> acAudiogram, Sideable<Audiogram> bcAudiogram, Sideable<Audiogram> uclAudiogram);

    /// <summary>
    /// Get audiogram shape scores for each dip type. high score means the dip is more extreme. Negative score means it is not a dip.
    /// </summary>
    IDictionary<string, double> GetAudiogramShapeScore(HipcConfiguration hipcConfiguration, Audiogram acProcessed, Audiogram bcSensorineural, Audiogram uclSensorineural);

    /// <summary>
    /// Get AC audiogram not corrected with normalization values (e.g. Stenger, occlusion) and BCMasked (noise bands etc) and ReverseThresholdShift.
    /// Contributes to: GetConductionalComponent
    /// </summary>
    /// <param name="hipcConfiguration">Coming from input configuration</param>
    /// <param name="clinicalPatient">patient data for this calc.</param>
    /// <param name="rationaleName">can be null. Get rationale specific configurations of cause</param>
    /// <param name="side">side to make. Left, Right or Both</param>
    /// <param name="configuration">configuration on how to deal with huge amounts of cases</param>
    Audiogram GetNonCorrectedAC(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side, AudiogramProcessingConfiguration configuration = null);

    /// <summary>
    /// Get BC audiogram not corrected with normalization values (e.g. Stenger and BCMasked (noise bands etc) and ReverseThresholdShift.
    /// Contributes to: GetConductionalComponent
    /// </summary>
    /// <param name="hipcConfiguration">Coming from input configuration</param>
    /// <param name="clinicalPatient">patient data for this calc.</param>
    /// <param name="rationaleName">can be null. Get rationale specific configurations of cause</param>
    /// <param name="side">Side to make. Left, Right or Both</param>
    /// <param name="configuration">configuration on how to deal with huge amounts of cases</param>
    Audiogram GetNonCorrectedBC(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side, AudiogramProcessingConfiguration configuration = null);

    /// <summary>
    /// Determines whether the audiogram will apply In-Situ/In-Ear measured values or not. The call should be consitent with the other calls to avoid vastly different state, i.e. use InSitu or not
    /// </summary>
    /// <param name="side">Side to make. Left, Right or Both</param>
    /// <param name="configuration">configuration on how to deal with huge amounts of cases</param>
    bool InSituAudiogramUsed(ClinicalPatientData clinicalPatient, StrictSide side, AudiogramProcessingConfiguration configuration = null);
}
