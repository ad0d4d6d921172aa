/*
 * Module that registers named conditions for classifying noise-suppression variants and answers
 * availability questions by evaluating named conditions. The four conditions are registered in
 * Initialize. Each one classifies the supplied variant through the lazily created classifier. The
 * MoreSoundIntelligence class is further split by whether the first selected instrument of the
 * current session is generation 7 or later. Label keys are built as dot-joined resource keys with
 * an optional variant part. The variant-specific key is used only if the string resolver actually
 * has a string for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews
{
    [Export(typeof(INoiseSuppressionSupport), typeof(IPhoenixModule), IsSingleton = true)]
    public sealed class NoiseSuppressionSupport : Module, INoiseSuppressionSupport
    {
        private readonly Lazy<INoiseSuppressionVariantClassifier> noiseSuppressionVariantClassifier;
        private readonly Lazy<IPhoenixStringResolver> phoenixStringResolver;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionSupport;

        private const NoiseSuppressionVariantClassification MoreSoundIntelligenceClassification = NoiseSuppressionVariantClassification.MoreSoundIntelligence;
        private const NoiseSuppressionVariantClassification OpenSoundNavigatorClassification = NoiseSuppressionVariantClassification.OpenSoundNavigator;
        private const NoiseSuppressionVariantClassification SupportInNoiseClassification = NoiseSuppressionVariantClassification.SupportInNoise;

        [ImportingConstructor]
        public NoiseSuppressionSupport(
            IModuleSupport moduleSupport,
            Lazy<IPhoenixStringResolver> phoenixStringResolver,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IInstrumentSelectionManager> instrumentSelectionSupport,
            Lazy<INoiseSuppressionVariantClassifier> noiseSuppressionVariantClassifier)
            : base(moduleSupport)
        {
            this.noiseSuppressionVariantClassifier = noiseSuppressionVariantClassifier;
            this.phoenixStringResolver = phoenixStringResolver;
            this.fittingSupport = fittingSupport;
            this.instrumentSelectionSupport = instrumentSelectionSupport;
        }

        public override void Initialize()
        {
            // The condition argument arrives as object and is cast in IsMatch, so it must be a
            // boxed NoiseSuppressionVariant or an InvalidCastException is thrown.
            RegisterCondition("IsNoiseSuppressionVariantSupportedInSupportInNoise",
                              variant => IsMatch(variant, NoiseSuppressionVariantClassification.SupportInNoise));

            RegisterCondition("IsNoiseSuppressionVariantSupportedInOpenSoundNavigator",
                              variant => IsMatch(variant, NoiseSuppressionVariantClassification.OpenSoundNavigator));

            // For one instrument selection, exactly one of this condition and the "...2" condition
            // below holds for a MoreSoundIntelligence variant. This one holds when the instrument
            // is older than generation 7 or no instrument is selected.
            RegisterCondition("IsNoiseSuppressionVariantSupportedInMoreSoundIntelligence",
                              variant => IsMatch(variant, NoiseSuppressionVariantClassification.MoreSoundIntelligence) && !GenerationHigherEqualThan(majorVersion: 7));

            RegisterCondition("IsNoiseSuppressionVariantSupportedInMoreSoundIntelligence2",
                              variant => IsMatch(variant, NoiseSuppressionVariantClassification.MoreSoundIntelligence) && GenerationHigherEqualThan(majorVersion: 7));
        }

        /// <summary>
        /// Only the first key in the current session's selection snapshot is checked, and
        /// minorVersion defaults to 0. A null snapshot or an empty selection gives false, so it
        /// counts as an older generation.
        /// </summary>
        private bool GenerationHigherEqualThan(int majorVersion, int minorVersion = default)
        {
            var currentInstrumentKey = instrumentSelectionSupport.Value.GetInstrumentSelectionSnapshot(fittingSupport.Value.SessionId)?.AsEnumerable().FirstOrDefault();
            return currentInstrumentKey?.IsGenerationOrLater(majorVersion, minorVersion) == true;
        }

        public bool IsVariantClassificationForSupportInNoise(NoiseSuppressionVariantClassification classification)
        {
            return classification == NoiseSuppressionVariantClassification.SupportInNoise;
        }

        public bool IsVariantClassificationForOpenSoundNavigator(NoiseSuppressionVariantClassification classification)
        {
            return classification == NoiseSuppressionVariantClassification.OpenSoundNavigator;
        }

        public bool IsVariantClassificationForMoreSoundIntelligence(NoiseSuppressionVariantClassification classification)
        {
            return classification == NoiseSuppressionVariantClassification.MoreSoundIntelligence;
        }

        public bool IsSupportInNoiseAvailable()
        {
            return EvaluateCondition("IsNoiseSuppressionBasicSupported");
        }

        public bool IsMoreSoundIntelligenceAvailable()
        {
            return EvaluateCondition("IsNoiseSuppressionAdvancedNextSupported");
        }

        /// <summary>
        /// Evaluates the "Gen7" variant of the advanced condition. It is used only as the second
        /// ".Next" check in GetVariantBasedKeySuffix.
        /// </summary>
        public bool IsSfaMoreSorrundIntelligenceAvailable()
        {
            return EvaluateCondition("IsNoiseSuppressionAdvancedNextGen7Supported");
        }

        public string GetVariantBasedNoiseSuppressionLabelKey(string resourceKeyPrefix, string trimmerName, string resourceKeySuffix = null)
        {
            // The variant suffix is computed fresh on every call, so it follows the current
            // selection.
            return GetVariantBasedNoiseSuppressionLabelKey(GetVariantBasedKeySuffix(), resourceKeyPrefix, trimmerName, resourceKeySuffix);
        }

        private string GetVariantBasedKeySuffix()
        {
            // The first match wins: either advanced condition gives ".Next", then the ExtraStrong
            // variant gives ".MediumVariant", then the Strong variant gives ".BasicNext". With
            // none of these, the suffix is empty and no variant key is tried.
            if (IsMoreSoundIntelligenceAvailable())
            {
                return ".Next";
            }

            if (IsSfaMoreSorrundIntelligenceAvailable())
            {
                return ".Next";
            }

            if (IsVariantAvailable(NoiseSuppressionVariant.ExtraStrong))
            {
                return ".MediumVariant";
            }

            if (IsVariantAvailable(NoiseSuppressionVariant.Strong))
            {
                return ".BasicNext";
            }

            return string.Empty;
        }

        private string GetVariantBasedNoiseSuppressionLabelKey(string variantPart, string resourceKeyPrefix, string trimmerName, string resourceKeySuffix)
        {
            // Example: prefix "P", trimmer "T", suffix "L" and variant ".Next" first try
            // "P.T.Next.L". If the resolver has no string for it with a null locale, "P.T.L" is
            // returned. With an empty variant part, "P.T.L" is returned directly.
            if (!string.IsNullOrEmpty(variantPart))
            {
                var key = BuildResourceLabelKey(resourceKeyPrefix, trimmerName + variantPart, resourceKeySuffix);
                if (phoenixStringResolver.Value.TryGetString(key, null, out string _))
                {
                    return key;
                }
            }
            return BuildResourceLabelKey(resourceKeyPrefix, trimmerName, resourceKeySuffix);
        }

        private string BuildResourceLabelKey(string resourceKeyPrefix, string trimmerName, string resourceKeySuffix)
        {
            // The prefix is always included, so an empty prefix gives a leading dot (".T"). A null
            // or empty suffix is left out, so there is no trailing dot.
            var keyParts = new List<string> { resourceKeyPrefix, trimmerName };
            if (!string.IsNullOrEmpty(resourceKeySuffix))
            {
                keyParts.Add(resourceKeySuffix);
            }
            return string.Join(".", keyParts);
        }

        private bool IsVariantAvailable(NoiseSuppressionVariant variant)
        {
            // The variant is passed as the condition's argument.
            return EvaluateCondition("IsNoiseSuppressionVariantSupportedForCurrentSelection", variant);
        }

        private bool IsMatch(object variant, NoiseSuppressionVariantClassification classification)
        {
            return noiseSuppressionVariantClassifier.Value.Classify((NoiseSuppressionVariant)variant) == classification;
        }
    }
}
