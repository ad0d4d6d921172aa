using System.Linq;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Central place to handle all condition names supported by BusinessTierFacadeInterface
    /// </summary>
    /// <remarks>
    /// Conditions are used in runtime ui definition filtering (see ConditionalViewFilter class).
    /// The SWEs logic to validate conditions should be also here.
    /// </remarks>
    public static class ConditionNames
    {
        /// <summary>
        /// Checks are there any clients loaded to business logic.
        /// </summary>
        public const string ClientSelected = "ClientSelected";

        /// <summary>
        /// Checks has any instrument been selected from instrument defablog (cloud or manual selection).
        /// </summary>
        public const string InstrumentSelected = "InstrumentSelected";

        /// <summary>
        /// The condition string equals the identifier. A UI definition must use this exact text to
        /// be filtered by it.
        /// </summary>
        public const string IsPediatricFittingModePreferenceAvailable = "IsPediatricFittingModePreferenceAvailable";
        public const string IsBatteryProtectionModePreferenceAvailable = "IsBatteryProtectionModePreferenceAvailable";

        /// <summary>
        /// Checks does selected client have fitting in the charger supported by instrument selection.
        /// Checks does the client exist.
        /// </summary>
        public const string IsFittingInTheChargerSupported = "IsFittingInTheChargerSupported";


        /// <summary>
        /// Checks does selected client have feedback measurement in remote fitting supported by instrument selection.
        /// Checks does the client exist.
        /// </summary>
        public const string IsFeedbackMeasurementInRemoteFittingSupported = "IsFeedbackMeasurementInRemoteFittingSupported";

        /// <summary>
        /// Checks is any fitting session created for current selection
        /// </summary>
        public const string SessionDefined = "SessionDefined";

        /// <summary>
        /// These condition strings match their identifiers letter for letter. The Is...Available
        /// constants further down do not: their values use the older
        /// "IsNoiseSuppression...Supported" wording, so never derive a string from a constant's
        /// name.
        /// </summary>
        public const string IsNoiseSuppressionVariantSupportedForCurrentSelection = "IsNoiseSuppressionVariantSupportedForCurrentSelection";
        public const string IsNoiseSuppressionVariantSupportedInSupportInNoise = "IsNoiseSuppressionVariantSupportedInSupportInNoise";
        public const string IsNoiseSuppressionVariantSupportedInOpenSoundNavigator = "IsNoiseSuppressionVariantSupportedInOpenSoundNavigator";
        public const string IsNoiseSuppressionVariantSupportedInMoreSoundIntelligence = "IsNoiseSuppressionVariantSupportedInMoreSoundIntelligence";
        /// <summary>
        /// The trailing "2" is part of the condition string, so this is a separate condition from
        /// the one above, not an alias.
        /// </summary>
        public const string IsNoiseSuppressionVariantSupportedInMoreSoundIntelligence2 = "IsNoiseSuppressionVariantSupportedInMoreSoundIntelligence2";
        public const string IsNoiseSuppressionVariantSupportedInAdaptiveFeaturesNext = "IsNoiseSuppressionVariantSupportedInAdaptiveFeaturesNext";
        public const string IsNoiseSuppressionVariantSupportedInAdaptiveFeaturesGen7 = "IsNoiseSuppressionVariantSupportedInAdaptiveFeaturesGen7";


        /// <summary>
        /// Checks is support in noise available
        /// </summary>
        public const string IsSupportInNoiseAvailable = "IsNoiseSuppressionBasicSupported";

        /// <summary>
        /// Checks is open sound navigator available
        /// </summary>
        public const string IsOpenSoundNavigatorAvailable = "IsNoiseSuppressionAdvancedSupported";

        /// <summary>
        /// Checks is more sound intelligence available
        /// </summary>
        public const string IsMoreSoundIntelligenceAvailable = "IsNoiseSuppressionAdvancedNextSupported";

        /// <summary>
        /// Checks is More Sound Intelligence available for Gen7 SFAs
        /// </summary>
        public const string IsSfaMoreSoundIntelligenceAvailable = "IsNoiseSuppressionAdvancedNextGen7Supported";

        /// <summary>
        /// Checks is adaptive features available
        /// </summary>
        public const string IsAdaptiveFeaturesNextAvailable = "IsAdaptiveFeaturesNextSupported";

        /// <summary>
        /// Checks is Adaptive Features Gen7 available
        /// </summary>
        public const string IsAdaptiveFeaturesGen7Available = "IsAdaptiveFeaturesGen7Supported";


        /// <summary>
        /// The condition string equals the identifier, including the plural "Instruments".
        /// </summary>
        public const string IsDemoFlexInstrumentsSelected = "IsDemoFlexInstrumentsSelected";

        /// <summary>
        /// Checks if feedback measurement is ongoing.
        /// </summary>
        public const string IsFeedbackAnalyzerMeasuring = "IsFeedbackAnalyzerMeasuring";

        /// <summary>
        /// The condition string equals the identifier. Matching on it is by exact text.
        /// </summary>
        public const string IsSpokenNotificationEnabled = "IsSpokenNotificationEnabled";

        /// <summary>
        /// The value comes from nameof, so renaming this constant also changes the condition string
        /// that UI definitions must match. Keep the identifier stable or switch to a literal.
        /// </summary>
        public const string IsVisualIndicatorsAvailable = nameof(IsVisualIndicatorsAvailable);

        /// <summary>
        /// The value comes from nameof. A rename changes the stored condition name as well as the
        /// identifier.
        /// </summary>
        public const string IsVisualButtonsAndTapsAvailable = nameof(IsVisualButtonsAndTapsAvailable);

        /// <summary>
        /// The value comes from nameof. Renaming the constant silently changes the condition
        /// string.
        /// </summary>
        public const string IsTinnitusVolumeControlAvailable = nameof(IsTinnitusVolumeControlAvailable);

        /// <summary>
        /// The value comes from nameof. It differs from IsTinnitusVolumeControlAvailable only by
        /// the last word, so the two are easy to swap by mistake.
        /// </summary>
        public const string IsTinnitusVolumeControlEnabled = nameof(IsTinnitusVolumeControlEnabled);
    }
}
