using Galmeria.Phoenix.GenieViews.NoiseSuppression;

namespace Galmeria.Phoenix.GenieViews.NoiseSuppressionControls;

/// <summary>
/// Factory for the noise suppression controls.
/// </summary>
public interface INoiseSuppressionControlsFactory
{
    /// <summary>
    /// Basic control implementation
    /// </summary>
    /// <param name="undoRedoFormat">dispay undo redo format e.g. Noise Reduction to:{0}</param>
    /// <param name="labelKeyPrefix">Reduction or Attenuation key</param>
    /// <param name="isZentatraEnabled">is the drop  down enabled</param>
    NoiseReductionAttenuationSimple CreateNoiseAttenuationSimple(string undoRedoFormat, string labelKeyPrefix, bool isZentatraEnabled);

    /// <summary>
    /// Advanced control implementation
    /// </summary>
    /// <param name="undoRedoFormat">display undo redo format e.g. Noise Reduction to:{0}</param>
    /// <param name="labelKeyPrefix">Reduction or Attenuation key</param>
    /// <param name="isZentatraEnabled">is the drop down enabled</param>
    NoiseReductionAttenuationComplex CreateNoiseAttenuationComplex(string undoRedoFormat, string labelKeyPrefix, bool isZentatraEnabled);

    /// <summary>
    /// Transition control implementation
    /// </summary>
    NoiseReductionTransition CreateNoiseReductionTransition(string undoRedoFormat, string labelKeyPrefix, bool isZentatraEnabled, bool shouldCreateTooltipsForItems, bool isAdvancedNext);

    /// <summary>
    /// Returns an object that depends if the patterns are handled or not.
    /// </summary>
    BeamFormerPattern CreateBeamFormerPattern();

    /// <summary>
    /// Returns an object that depends if the Iron(R) noise management gui is handled or not.
    /// </summary>
    NoiseManagementToggle CreateNoiseManagementToggle();
}
