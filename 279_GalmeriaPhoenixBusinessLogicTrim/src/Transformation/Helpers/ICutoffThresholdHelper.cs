using Galmeria.Phoenix.BusinessLogic.Legalizer;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers
{
    /// <summary>
    /// Threshold offsets are applied on top of the gains, so before a new offset is applied the old
    /// one must be reverted; otherwise two offsets pile up.
    /// </summary>
    internal interface ICutoffThresholdHelper
    {
        /// <summary>
        /// Revert the input gains for current old value and apply the threshold offset for the given new value
        /// </summary>
        /// <param name="inputGains">The prev gains that needs to be modified</param>
        /// <param name="arguments">Current arguments to the trimmer transformation</param>
        /// <param name="currentValue">The current value to revert the offset for</param>
        /// <param name="newValue">The value the trimmer value should be offset for</param>
        /// <returns>The prev gains with reverted threshold offset for the currentOffset and threshold offset for the new value</returns>
        double[][] RevertAndApplyThresholdOffset(double[][] inputGains, TrimmerTransformationArguments arguments, double currentValue, double newValue);

        /// <summary>
        /// Apply the threshold offset for the given new value
        /// </summary>
        /// <param name="inputGains">The prev gains that needs to be modified</param>
        /// <param name="arguments">Current arguments to the trimmer transformation</param>
        /// <param name="value">The value the trimmer value should be offset for</param>
        /// <returns>The prev gains with threshold offset for the given new value</returns>
        double[][] ApplyThresholdOffset(double[][] inputGains, TrimmerTransformationArguments arguments, double value);

        /// <summary>
        /// Revert the threshold offset for the given value
        /// </summary>
        /// <param name="inputGains">The gains that needs to be modified</param>
        /// <param name="arguments">Current arguments to the trimmer transformation</param>
        /// <param name="value">The current trimmer value that has an offset applied and should be reverted</param>
        /// <returns>The gains with threshold offset reverted</returns>
        double[][] RevertThresholdOffset(double[][] inputGains, TrimmerTransformationArguments arguments, double value);
    }
}
