/*
 * Supplies the text keys and tooltip keys that trimmer range solutions of the fine tuning
 * assistant show for noise suppression and transient noise trimmers. Tooltip and value keys are
 * built from the trimmer name by string formatting, with the two binaural transient trimmers
 * handled apart from the rest. Tooltip keys for the rest go through ConvertToAdvancedNextKey,
 * together with the ResourceKeyMapping pairs and the current IsAdvancedNext value. Feature names
 * are mapped to header and label resources in the constructor, where the transition entry depends
 * on the isGen7OrHigher flag given by the creator. The remaining mappings are fixed tables exposed
 * to the base class.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.FineTuningAssistant;

namespace Galmeria.Phoenix.GenieViews.FineTuningAssistant
{
    public class TrimmerRangeViewModelFactory : TrimmerRangeViewModelFactoryBase
    {
        /// <summary>
        /// Resolved each time IsAdvancedNext is read.
        /// </summary>
        private readonly Lazy<INoiseSuppressionSupport> noiseSuppressionSupport;
        /// <summary>
        /// Returned as AdvancedNameKey and handed to ConvertToAdvancedNextKey with the mapping
        /// list.
        /// </summary>
        private const string LocalAdvancedNameKey = "AdvancedNext";
        private const string TransientNoiseReductionTrimmerToolTipKey = "String.Automatics.TransientNoiseReduction.Description";
        private const string TransientNoiseAttenuationTrimmerToolTipKey = "String.BasicFitting.TransientNoiseAttenuation.Info";

        /// <summary>
        /// Left empty, so this factory adds no trimmer-to-string entries.
        /// </summary>
        protected override Dictionary<string, string> TrimmerNameToStringNameMapping { get; } = [];

        /// <summary>
        /// Ordered pairs rather than a dictionary, so the same first key could appear more than
        /// once. In each pair the second key is an AdvancedNext variant of the first: appended as a
        /// segment, inserted before the last segment, or, for the task label, formed by adding
        /// "Next" to "NoiseSuppressionAdvanced".
        /// </summary>
        protected override List<(string TrimmerName, string ResourceName)> ResourceKeyMapping { get; } = [
            ("String.NoiseSuppression", "String.NoiseSuppression.AdvancedNext"),
            ("String.FineTuningAssistant.BeamFormerAndNoiseReductionTransition", "String.FineTuningAssistant.AdvancedNext.BeamFormerAndNoiseReductionTransition"),
            ("String.Shell.TaskPane.Task.NoiseSuppressionAdvanced", "String.Shell.TaskPane.Task.NoiseSuppressionAdvancedNext"),
            ("String.FineTuningAssistant.NoiseManagementOff", "String.FineTuningAssistant.AdvancedNext.NoiseManagementOff"),
    ];

        /// <summary>
        /// Both entries share the first tuple element "TransientNoiseAttenuationBinaural" and
        /// differ only in the second. That second element selects "LoudSoundGuard" or
        /// "TransientNoiseAttenuation", so a lookup needs the full pair.
        /// </summary>
        protected override IDictionary<(string, string), string> StringKeySubstitutionMapping { get; } = new Dictionary<(string OldKey, string NewKey), string>
        {
            { ("TransientNoiseAttenuationBinaural", "Automatics"), "LoudSoundGuard" },
            { ("TransientNoiseAttenuationBinaural", "TransientNoiseReduction"), "TransientNoiseAttenuation" }
        };

        public TrimmerRangeViewModelFactory(
            string fittingSessionId,
            StrictSide[] availableSides,
            Category selectedCategory,
            Topic selectedTopic,
            Complaint selectedComplaint,
            Sideable<Solution> solutions,
            Lazy<IFineTuningAssistantManager> fineTuningAssistantManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IConditionCatalog> conditionCatalog,
            Lazy<INoiseSuppressionSupport> noiseSuppressionSupport,
            Lazy<IPhoenixStringResolver> phoenixStringResolver,
            bool isGen7OrHigher)
            : base(fittingSessionId, availableSides, selectedCategory, selectedTopic, selectedComplaint, eventAggregator, fineTuningAssistantManager, undoRedoManager, phoenixStringResolver)
        {
            // Keeps the services and solutions given by the creator; solutions and
            // conditionCatalog are inherited members set here.
            this.noiseSuppressionSupport = noiseSuppressionSupport;
            this.solutions = solutions;
            this.conditionCatalog = conditionCatalog;

            // Built per instance because one entry depends on isGen7OrHigher. With the flag true,
            // the transition entry is
            // "String.FineTuningAssistant.BeamFormerAndNoiseReductionTransition.FromGen7.Header";
            // otherwise the same prefix ends in ".Header". Adding any key twice in this
            // initializer throws ArgumentException when the factory is constructed.
            BlFeatureNameToUiStringResourceMapping = new Dictionary<string, string>
            {
                { "LoudSoundGuard", "String.BasicFitting.TransientNoiseAttenuation.Header" },
                { "Automatics", "String.Shell.TaskPane.Task.Automatics.Label" },
                { "NoiseSuppressionAdvanced", "String.Shell.TaskPane.Task.NoiseSuppressionAdvanced.Label" },
                { "TransientNoiseReduction", "String.FineTuningAssistant.TransientNoiseReduction.Label" },
                { "TransientNoiseAttenuation", "String.BasicFitting.TransientNoiseAttenuation.Label" },
                { "NoiseReductionAttenuationInComplex", "String.NoiseSuppression.NoiseReductionAttenuationInComplex.Header" },
                { "NoiseReductionAttenuationInSimple", "String.NoiseSuppression.NoiseReductionAttenuationInSimple.Header" },
                { "OmniDirectionalityPatterns", "String.NoiseSuppression.AdvancedNext.OmniDirectionalityPatterns.Label" },
                { "BeamFormerAndNoiseReductionTransition",$"String.FineTuningAssistant.BeamFormerAndNoiseReductionTransition.{(isGen7OrHigher ? "FromGen7.Header" : "Header")}" },
                { "DynamicTargetLossCompensation","String.NoiseSuppression.AdvancedNext.DynamicTargetLossCompensation.Label" },
            };
        }

        /// <summary>
        /// For trimmer name "X" this gives "String.FineTuningAssistant.X.Information".
        /// </summary>
        protected override string GetInformationItemKey(string trimmerName) => $"String.FineTuningAssistant.{trimmerName}.Information";

        protected override string AdvancedNameKey => LocalAdvancedNameKey;

        /// <summary>
        /// Get-only, so it can be set only in the constructor above.
        /// </summary>
        protected override IDictionary<string, string> BlFeatureNameToUiStringResourceMapping { get; }

        /// <summary>
        /// True when either check on the noise suppression support passes. The second check runs
        /// only when the first is false, and both run again on every read.
        /// </summary>
        protected override bool IsAdvancedNext => noiseSuppressionSupport.Value.IsMoreSoundIntelligenceAvailable()
            || noiseSuppressionSupport.Value.IsSfaMoreSorrundIntelligenceAvailable();

        /// <summary>
        /// Passes sides and parameters through to the helper unchanged.
        /// </summary>
        protected override string GetUndoRedoActionName(string actionFormattingKey, StrictSide[] sides, params string[] parameters) => UndoRedoActionHelper.GetUndoRedoActionName(actionFormattingKey: actionFormattingKey, sides: sides, parameters: parameters);

        /// <summary>
        /// The two binaural transient trimmers get fixed tooltip keys; every other name gets a
        /// noise suppression description key.
        /// </summary>
        protected override string GetTrimmerToolTipKey(string trimmerName, bool isUsedForTrimmer)
        {
            if (trimmerName == "TransientNoiseReductionBinaural")
            {
                return TransientNoiseReductionTrimmerToolTipKey;
            }

            if (trimmerName == "TransientNoiseAttenuationBinaural")
            {
                return TransientNoiseAttenuationTrimmerToolTipKey;
            }

            // For trimmer "X", the key before conversion is
            // "String.NoiseSuppression.X.Description"; the conversion then receives the current
            // IsAdvancedNext value, ResourceKeyMapping and "AdvancedNext".
            return GetNoiseSuppressionTrimmerToolTipKey(trimmerName).ConvertToAdvancedNextKey(IsAdvancedNext, ResourceKeyMapping, AdvancedNameKey);
        }

        protected override string GetLastItemSuffix(string trimmerName)
        {
            // Only these two names get the ".LastItem" suffix.
            if (trimmerName == "NoiseReductionAttenuationInComplex" || trimmerName == "NoiseReductionAttenuationInSimple")
            {
                return ".LastItem";
            }

            return string.Empty;
        }

        /// <summary>
        /// For trimmer "TransientNoiseAttenuationBinaural" with value "V", the key is
        /// "String.FineTuningAssistant.TransientNoiseAttenuationBinaural.V". For trimmer "X" with
        /// value "V", it is "String.NoiseSuppression.X.V.Label".
        /// </summary>
        protected override string GetTrimmerValueKey(string trimmerName, string trimmerValue)
        {
            if (trimmerName == "TransientNoiseReductionBinaural" || trimmerName == "TransientNoiseAttenuationBinaural")
            {
                return GetTransientNoiseReductionTrimmerValueKey(trimmerName, trimmerValue);
            }
            return GetNoiseSuppressionTrimmerValueKey(trimmerName, trimmerValue);
        }

        /// <summary>
        /// Static because it uses only its arguments.
        /// </summary>
        private static string GetTransientNoiseReductionTrimmerValueKey(string trimmerName, string trimmerValue)
            => $"String.FineTuningAssistant.{trimmerName}.{trimmerValue}";

        private string GetNoiseSuppressionTrimmerValueKey(string trimmerName, string trimmerValue)
            //Fine Tuning Assistant uses same string keys as Noise Suppression feature
            => $"String.NoiseSuppression.{trimmerName}.{trimmerValue}.Label";

        private string GetNoiseSuppressionTrimmerToolTipKey(string trimmerName)
            //Fine Tuning Assistant uses same string keys as Noise Suppression feature
            => $"String.NoiseSuppression.{trimmerName}.Description";
    }
}
