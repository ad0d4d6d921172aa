/*
 * Provides one noise-suppression trimmer per trimmer name, built through the Factory delegate,
 * with its Id and header label key set once in the constructor. The base class reads the
 * overridden Path, UnitName, TrimmerName, SortingContext and undo/redo properties to locate and
 * describe this trimmer. Values become label resource keys through the noise-suppression support
 * service, and two of those keys are swapped for alternatives when the fitting-engine feature
 * toggle is on. Undo/redo text parameters combine the header key with the label key of the newly
 * set value.
 */
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
// using Galmeria.Phoenix.CommonUI.Support.RemSettings;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.RemSettings
{
    /// <summary>
    /// IsSingleton = false means each Factory call yields its own instance, so trimmers with
    /// different names do not share state.
    /// </summary>
    [Export(typeof(NoiseSuppressionTrimmer), IsSingleton = false)]
    public class NoiseSuppressionTrimmer : TrimmerBasedHierarchicalUIData
    {
        /// <summary>
        /// Shared prefix passed to every label-key lookup, for both the header key and the value
        /// keys.
        /// </summary>
        private const string RemSettingsResourceKeyPrefix = "String.RemSettings";

        private readonly string trimmerName;
        private readonly Lazy<INoiseSuppressionSupport> noiseSuppressionSupport;
        private readonly Lazy<IQueryFeatureTogglesConfiguration> featureToggles;

        [ImportingConstructor]
        public NoiseSuppressionTrimmer(
            string trimmerName,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService,
            Lazy<INoiseSuppressionSupport> noiseSuppressionSupport,
            Lazy<IQueryFeatureTogglesConfiguration> featureToggles)
            : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService)
        {
            this.trimmerName = trimmerName;
            this.noiseSuppressionSupport = noiseSuppressionSupport;
            this.featureToggles = featureToggles;

            // For a trimmer name "X" the Id is "RemSettings.X", and GetId extends it per value,
            // e.g. "RemSettings.X.Y".
            Id = "RemSettings." + this.trimmerName;

            // Reading .Value resolves the lazy support service during construction, and "Header"
            // asks for the header variant of the label key.
            LabelKey = this.noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey(RemSettingsResourceKeyPrefix, this.trimmerName, "Header");
        }

        /// <summary>
        /// Binaural path under the Primary system part and Milieu program slot, ending in this
        /// trimmer's name.
        /// </summary>
        public override string Path => TrimmerPath.CreateBinaural(SystemPart.Primary, ProgramSlot.Milieu, "NoiseSuppression", TrimmerName);
        protected override string UnitName => "NoiseSuppression";
        protected override string TrimmerName => trimmerName;
        protected override string UndoRedoFormatKey => "String.UndoRedo.Format(TrimmerName.TrimmerValue)";
        /// <summary>
        /// With trimmer name "X" this gives "NoiseSuppression.X".
        /// </summary>
        protected override string SortingContext => UnitName + "." + trimmerName;

        protected override string[] GetUndoRedoParameterKeys(ChangeData data)
        {
            // A null change produces no parameters instead of failing on data.NewValue.
            if (data == null)
            {
                return Array.Empty<string>();
            }

            var trimmerNameKey = noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey(RemSettingsResourceKeyPrefix, trimmerName, "Header");
            var valueKey = GetValueLabelKey(data.NewValue);

            // Order follows the TrimmerName then TrimmerValue sequence named in UndoRedoFormatKey:
            // header key first, then value label.
            return new[] { trimmerNameKey, valueKey };
        }

        protected override string GetValueLabelKey(string value)
        {
            // A null value is looked up as an empty string.
            var defaultLabel = noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey(RemSettingsResourceKeyPrefix, trimmerName, value ?? "");

            // With the fitting-engine layer enabled, some attenuation values use their own ZENTATRA label strings.
            if (featureToggles.Value.IsEnabled(FeatureName.Use_GenieNextClientLayer_And_SoftwareFittingEngine))
            {
                // These are exact string matches on the computed key; any other key, or a disabled
                // toggle, returns the default key unchanged.
                if (defaultLabel == "String.RemSettings.RemNoiseReductionAttenuationInSimple.Low")
                {
                    return "String.RemSettings.ZENTATRA.RemNoiseReductionAttenuationInSimple.Low";
                }
                else if (defaultLabel == "String.RemSettings.RemNoiseReductionAttenuationInComplex.Off")
                {
                    return "String.RemSettings.ZENTATRA.RemNoiseReductionAttenuationInComplex.Off";
                }
            }

            return defaultLabel;
        }

        protected override string GetId(string value) => "RemSettings." + TrimmerName + "." + value;

        [ImportingFactory]
        public delegate NoiseSuppressionTrimmer Factory(string trimmerName);
    }
}
