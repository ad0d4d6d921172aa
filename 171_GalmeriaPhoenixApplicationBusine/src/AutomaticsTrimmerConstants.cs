/*
 * Collects the unit and trimmer names for the noise reduction, noise suppression and binaural
 * automatics. Callers use them as the unit and name parts of trimmer paths.
 */
namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public static class AutomaticsTrimmerConstants
{
    /// <summary>
    /// NoiseReduction and NoiseSuppression are two distinct unit strings. The second one equals
    /// NoiseSuppressionTrimmerHelper.UnitName.
    /// </summary>
    public const string NoiseReductionsUnit = "NoiseReduction";
    public const string NoiseSuppressionUnit = "NoiseSuppression";
    public const string SilencerControlTrimmer = "SilencerControl";
    public const string BinauralSilencerControlTrimmer = "SilencerControlBinaural";
    public const string TransientNoiseReductionTrimmer = "TransientNoiseReductionBinaural";
    public const string TransientNoiseAttenuationTrimmer = "TransientNoiseAttenuationBinaural";
    public const string NewWindNoiseReductionTrimmer = "NewBinauralWindNoiseReductionControl";
    public const string BinauralProcessingUnit = "BinauralProcessing";
    public const string BinauralNoiseManagementTrimmer = "BinauralNoiseManagement";
    public const string BinauralUnit = "Binaural";
    public const string BinauralBroadbandTrimmer = "BinauralBroadbandOnOff";
    /// <summary>
    /// This string is the same as NoiseSuppressionTrimmerHelper.SensorFusedAutomaticsName.
    /// </summary>
    public const string SensorFusedAutomaticsTrimmer = "SensorFusedAutomatics";
}
