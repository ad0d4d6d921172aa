/*
 * Builds the per-side summary of the pediatric features for program P1: directionality, noise
 * management and, when supported, frequency lowering. Initialize sets visibility and creates
 * Settings. Update reads the trimmers and rebuilds each available side's item list. Each item's
 * label is computed later by a delegate, and a language change runs Initialize again to rebuild
 * everything.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
namespace Galmeria.Phoenix.GenieViews.Pediatric
{
    /// <summary>
    /// Not a singleton; the Factory delegate below hands out new instances.
    /// </summary>
    [Export(typeof(PediatricOverview), IsSingleton = false)]
    public class PediatricOverview : PhoenixLanguageAwareBase
    {
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;
        private readonly Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper;
        private readonly Lazy<IPhoenixStringResolver> stringResolver;
        private readonly Lazy<INoiseSuppressionSupport> noiseSuppressionSupport;

        [ImportingConstructor]
        public PediatricOverview(
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IProgramInfoProvider> programInfoProvider,
            Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper,
            Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<INoiseSuppressionSupport> noiseSuppressionSupport)
        {
            this.trimmerManager = trimmerManager;
            this.fittingSupport = fittingSupport;
            this.selectionSupport = selectionSupport;
            this.programInfoProvider = programInfoProvider;
            this.frequencyLoweringTrimmerHelper = frequencyLoweringTrimmerHelper;
            this.stringResolver = stringResolver;
            this.noiseSuppressionSupport = noiseSuppressionSupport;
        }

        [ImportingFactory]
        public delegate PediatricOverview Factory();

        /// <summary>
        /// Created only by Initialize(true). Update fills it with one HierarchicalUIData per
        /// available side.
        /// </summary>
        public ObservableSideable<HierarchicalUIData> Settings
        {
            get { return GetBackingValue<ObservableSideable<HierarchicalUIData>>(); }
            private set { SetBackingValue(value); }
        }

        public bool IsVisible
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public bool IsExpanded
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// When hidden, only the flag is set. When visible, the panel is expanded, Settings is
        /// replaced with an empty instance so sides from an earlier run are dropped, and Update
        /// fills it.
        /// </summary>
        public void Initialize(bool visible)
        {
            IsVisible = visible;

            if (!visible)
            {
                return;
            }

            IsExpanded = true;
            Settings = new ObservableSideable<HierarchicalUIData>();

            Update();
        }

        public void Update()
        {
            // Update does nothing while the overview is hidden.
            if (!IsVisible)
            {
                return;
            }

            // Noise management is read once from the binaural P1 path, and the same value is used
            // for every side.
            string noiseManagementTrimmerPath = TrimmerPath.CreateBinaural(SystemPart.Instrument, ProgramSlot.P1, "NoiseSuppression", "NoiseManagement");
            string[] trimmerNoiseManagementPaths = trimmerManager.Value.QueryTrimmerPaths(fittingSupport.Value.SessionId, noiseManagementTrimmerPath);
            // Picks the first trimmer whose path matches NoiseSuppression/NoiseManagement. The
            // result is null if none matches.
            string trimmerNoiseManagementValue = trimmerManager.Value.GetTrimmers(fittingSupport.Value.SessionId, trimmerNoiseManagementPaths)
                .FirstOrDefault(q => TrimmerPath.IsMatchingTrimmerPath(q.Path, "NoiseSuppression", "NoiseManagement"))?.Value;

            // Frequency-lowering support is checked once per session, while its on/off state is
            // read per side below.
            bool isFrequencyLoweringSupported = frequencyLoweringTrimmerHelper.Value.IsFrequencyLoweringSupported(fittingSupport.Value.SessionId, trimmerManager.Value);

            foreach (StrictSide strictSide in selectionSupport.Value.AvailableSides)
            {
                // An existing per-side entry is reused and cleared, so calling Update again does
                // not duplicate items.
                if (Settings[strictSide] == null)
                {
                    Settings[strictSide] = new HierarchicalUIData();
                }
                else
                {
                    Settings[strictSide].Items.Clear();
                }

                // Items are always added in the same order: directionality, then noise management,
                // then frequency lowering when it is supported.
                Settings[strictSide].Items.Add(CreateDirectionalityItem(strictSide));

                Settings[strictSide].Items.Add(CreateNoiseManagementItem(trimmerNoiseManagementValue));

                if (isFrequencyLoweringSupported)
                {
                    bool isFrequencyLoweringOn = frequencyLoweringTrimmerHelper.Value.IsFrequencyLoweringOn(fittingSupport.Value.SessionId, trimmerManager.Value, strictSide, ProgramSlot.P1);
                    Settings[strictSide].Items.Add(CreateFrequencyLoweringItem(isFrequencyLoweringOn));
                }
            }
        }

        private UIDataItem CreateDirectionalityItem(StrictSide side)
        {
            string trimmerValue = null;

            // The directionality trimmer is read only when pediatric directionality is supported
            // on this side. Otherwise trimmerValue stays null.
            if (NoiseSuppressionTrimmerHelper.IsPediatricDirectionalitySupported(side, this.trimmerManager.Value, this.fittingSupport.Value.SessionId))
            {
                string directionalityTrimmerPath = TrimmerPath.Create(SystemPart.Instrument, side, ProgramSlot.P1, "NoiseSuppression", "BeamFormerPattern");
                string[] trimmerNoiseManagementPaths = this.trimmerManager.Value.QueryTrimmerPaths(this.fittingSupport.Value.SessionId, directionalityTrimmerPath);
                trimmerValue = trimmerManager.Value.GetTrimmers(fittingSupport.Value.SessionId, trimmerNoiseManagementPaths).FirstOrDefault()?.Value;
            }

            var item = new UIDataItem
            {
                Id = "BeamFormerPattern",
            };

            // The trimmer value is captured when the item is created. Microphone availability and
            // the strings are looked up each time the label is requested.
            item.SetResourceLabelDelegate(() =>
            {
                // A null label is returned when the trimmer value could not be read.
                if (trimmerValue == null)
                {
                    return null;
                }

                // Without a microphone in P1, the "not available" text replaces the pattern name.
                string noiseSuppressionFeatureValueKey = programInfoProvider.Value.IsMicrophoneAvailableInProgram(fittingSupport.Value.SessionId, ProgramSlot.P1, true)
                    ? this.noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.NoiseSuppression", "BeamFormerPattern", trimmerValue + ".Label")
                    : "String.PediatricSettings.Features.NotAvailable.Label";

                string feature = stringResolver.Value.GetString("String.SaveAndExit.PediatricsOverview.Directionality.Format(Value)");
                string noiseSuppressionFeatureValue = stringResolver.Value.GetString(noiseSuppressionFeatureValueKey);

                return string.Format(System.Globalization.CultureInfo.CurrentCulture, feature, noiseSuppressionFeatureValue);
            });

            return item;
        }

        private UIDataItem CreateNoiseManagementItem(string trimmerValue)
        {
            var item = new UIDataItem
            {
                Id = "NoiseManagement",
            };

            item.SetResourceLabelDelegate(() =>
            {
                // The key appends the raw trimmer value, or uses the "not available" key when P1
                // has no microphone.
                string noiseSuppressionFeatureValueKey = programInfoProvider.Value.IsMicrophoneAvailableInProgram(fittingSupport.Value.SessionId, ProgramSlot.P1, true)
                    ? "String.NoiseSuppression.NoiseManagement." + trimmerValue
                    : "String.PediatricSettings.Features.NotAvailable.Label";

                // The format string itself is chosen through the variant-based noise suppression
                // key.
                string labelKey = noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.SaveAndExit.PediatricsOverview", "NoiseManagement", "Format(Value)");
                string formatValue = stringResolver.Value.GetString(labelKey);
                string noiseSuppressionFeatureValue = stringResolver.Value.GetString(noiseSuppressionFeatureValueKey);

                return string.Format(System.Globalization.CultureInfo.CurrentCulture, formatValue, noiseSuppressionFeatureValue);
            });

            return item;
        }

        private UIDataItem CreateFrequencyLoweringItem(bool isFrequencyLoweringOn)
        {
            var item = new UIDataItem
            {
                Id = "FrequencyLoweringEnable",
            };

            item.SetResourceLabelDelegate(() =>
            {
                // The boolean is mapped to an On or Off suffix of the FrequencyLoweringEnable
                // resource key.
                string featureValue = isFrequencyLoweringOn ? "On" : "Off";
                string feature = stringResolver.Value.GetString("String.SaveAndExit.PediatricsOverview.FrequencyLowering.Format(Value)");
                string featureValueLabel = stringResolver.Value.GetString("String.FrequencyLowering.Command.FrequencyLoweringEnable." + featureValue);
                return string.Format(System.Globalization.CultureInfo.CurrentCulture, feature, featureValueLabel);
            });

            return item;
        }

        /// <summary>
        /// Rebuilds through Initialize with the current visibility, which also sets IsExpanded back
        /// to true when the overview is visible.
        /// </summary>
        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            Initialize(IsVisible);
        }
    }
}
