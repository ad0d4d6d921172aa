namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    /// <summary>
    /// Class defining the trimmer locators.
    /// </summary>
    internal class TrimmerLocators
    {
        /// <summary>
        /// Gets or sets the gain locators.
        /// </summary>
        internal FineTuningAssistantTrimmerLocatorSet GainTrimmerLocators
        {
            // Each set below is null when the configuration has no trimmer set for that name at
            // any priority. Callers must check for null.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the mpo locators.
        /// </summary>
        internal FineTuningAssistantTrimmerLocatorSet MpoTrimmerLocators
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the transient noise reduction locators.
        /// </summary>
        internal FineTuningAssistantTrimmerLocatorSet TransientNoiseReductionTrimmerLocators
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the locators for NoiseSuppression complex.
        /// </summary>
        internal FineTuningAssistantTrimmerLocatorSet NoiseSuppressionComplexLocators
        {
            // The element names in TrimmerLocatorService map one to one onto these properties.
            // Adding a property also needs a constant and an assignment in ResolveTrimmerLocators.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the locators for NoiseSuppression simple.
        /// </summary>
        internal FineTuningAssistantTrimmerLocatorSet NoiseSuppressionSimpleLocators
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the locators for NoiseSuppression and transition.
        /// </summary>
        internal FineTuningAssistantTrimmerLocatorSet NoiseSuppressionAndTransitionLocators
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the locators for NoiseSuppression complex and transition.
        /// </summary>
        internal FineTuningAssistantTrimmerLocatorSet NoiseSuppressionComplexAndTransitionLocators
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the locators for NoiseSuppression simple and complex.
        /// </summary>
        internal FineTuningAssistantTrimmerLocatorSet NoiseSuppressionSimpleAndComplexLocators
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the locators for NoiseSuppression complex and TargetLoss.
        /// </summary>
        internal FineTuningAssistantTrimmerLocatorSet NoiseSuppressionComplexAndTargetLossLocators
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the locators for NoiseSuppression and OmniDirectionality.
        /// </summary>
        internal FineTuningAssistantTrimmerLocatorSet NoiseSuppressionAndOmniDirectionalityLocators
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the locators for NoiseSuppression simple and TargetLoss.
        /// </summary>
        internal FineTuningAssistantTrimmerLocatorSet NoiseSuppressionSimpleAndTargetLossLocators
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the locators for NoiseSuppressionComplexTransitionAndTargetLossLocators.
        /// </summary>
        internal FineTuningAssistantTrimmerLocatorSet NoiseSuppressionComplexTransitionAndTargetLossLocators
        {
            // Filled from the "NoiseSuppressionComplexTransitionAndTargetLoss" configuration
            // element.
            get;
            set;
        }
    }
}
