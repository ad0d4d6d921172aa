namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Provides information about instrument power categories given instrument fitting level
    /// </summary>
    public interface IPowerCategoryProvider
    {
        /// <summary>
        /// Decide if fitting level value is one of power categories listed on power category attribute
        /// </summary>
        /// <param name="instrumentFittingLevel">fitting level value</param>
        /// <param name="powerCategory">power category</param>
        /// <returns>True if fitting level value is in power category attribute, otherwise false.</returns>
        bool IsPowerCategory(double instrumentFittingLevel, PowerCategory powerCategory);

        /// <summary>
        /// Returns power category for the fitting level value
        /// </summary>
        /// <param name="fittingLevelValue">fitting level value</param>
        PowerCategory GetPowerCategory(double fittingLevelValue);
    }

    /// <summary>
    /// GainRelaxRuleState encapsulates all values available for rule GainRelax
    /// </summary>
    public enum GainRelaxRuleState
    {
        /// <summary>
        /// Off
        /// </summary>
        Off,
        /// <summary>
        /// Minimum
        /// </summary>
        Minimum,
        /// <summary>
        /// Medium
        /// </summary>
        Medium,
        /// <summary>
        /// Maximum
        /// </summary>
        Maximum
    }

    /// <summary>
    /// TransientNoiseReductionRuleState encapsulates all values available for rule TransientNoiseReduction
    /// </summary>
    public enum TransientNoiseReductionRuleState
    {
        /// <summary>
        /// Low
        /// </summary>
        Low,
        /// <summary>
        /// Medium
        /// </summary>
        Medium,
        /// <summary>
        /// High
        /// </summary>
        High,
        Off
    }

}
