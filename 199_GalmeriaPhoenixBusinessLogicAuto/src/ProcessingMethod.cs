/*
 * Names the post-processing choices that IAutoFitEngine.PostProcessingCurve takes for a spectrum.
 */
namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine
{
    public enum ProcessingMethod
    {
        /// <summary>
        /// Values are implicit from None at 0 to InterpolateSmoothing at 9, so member order fixes
        /// them.
        /// </summary>
        None,
        Auto,
        EriksholmSmoothing,
        EriksholmSmoothingIfNeeded,
        CosineInterpolation,
        // Names other callers use
        CosineInterpolationAndSmoothing,
        SmoothingIfSpectrumLengthIsAboveThreshold,
        InterpolateAndSmooth,
        CosineInterpolationOnly,
        InterpolateSmoothing,
        // Names 214's AutoFit half uses.
        Interpolation = 200, LongTermAlgorithm = 201,
    }
}
