/*
 * Selects the beam former and noise reduction transition profile. The constructor stores two mode
 * flags and creates the info icon, and Initialize runs the base setup before refreshing the
 * highest available profile and the info icon. A trimmer change refreshes only the highest
 * profile. The flags change the sorting context, the per-item tooltips and the graphics. On
 * generation 7 or later instruments, the undo action id gets a separate name.
 */
using System;
using System.Linq;
// using Syrora.MpConfig.Contracts.NoiseSuppressionTrimmers;
// using Syrora.MpConfig.Contracts.TrimmerEnums;
using JetBrains.Annotations;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
// using Galmeria.Phoenix.CoreContracts;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.NoiseSuppressionControls
{
    /// <summary>
    /// Transition-profile selector. It can reverse the sort order, add tooltips per item, and show
    /// an info icon when ZENTATRA is on.
    /// </summary>
    [Export(typeof(NoiseReductionTransition), IsSingleton = false)]
    public class NoiseReductionTransition : NoiseSuppressionControlBase
    {
        /// <summary>
        /// When false, GetValueDescriptionKey returns null, so items get no tooltip key.
        /// </summary>
        private readonly bool shouldCreateToolTipsForItems;
        /// <summary>
        /// When true, the reversed sorting context is used and each value gets its own graphic even
        /// with ZENTATRA on.
        /// </summary>
        private readonly bool isAdvancedNext;

        [ImportingConstructor]
        public NoiseReductionTransition(
            string undoRedoFormat,
            string labelKeyPrefix,
            bool isZentatraEnabled,
            bool shouldCreateToolTipsForItems,
            bool isAdvancedNext,
            ITrimmerBasedHierarchicalUIDataSupport trimmerBasedHierarchicalUIDataSupport,
            Lazy<INoiseSuppressionSupport> noiseSuppressionSupport)
            : base(undoRedoFormat, labelKeyPrefix, isZentatraEnabled, trimmerBasedHierarchicalUIDataSupport, noiseSuppressionSupport)
        {
            this.shouldCreateToolTipsForItems = shouldCreateToolTipsForItems;
            this.isAdvancedNext = isAdvancedNext;
            // InfoIcon exists only when ZENTATRA is on. UpdateInfoIcon relies on the same guard.
            CreateInfoIcon();
        }

        public override void Initialize()
        {
            base.Initialize();

            UpdateHighestProfileAvailable();
            // Must run after base.Initialize, which sets DescriptionKey.
            UpdateInfoIcon();
        }

        public HierarchicalUIData InfoIcon { get; private set; }

        protected override string TrimmerName
        {
            get
            {
                return "BeamFormerAndNoiseReductionTransition";
            }
        }

        protected override string SortingContext
        {
            // For example, with the flag on, the context is
            // "NoiseSuppression.BeamFormerAndNoiseReductionTransitionReversed". The base
            // GetPossibleValues then appends ".Values".
            get { return isAdvancedNext ? "NoiseSuppression." + TrimmerName  + "Reversed" : "NoiseSuppression." + TrimmerName; }
        }

        protected override string GetValueDescriptionKey(string value)
        {
            // Unlike the base, the key is built per value from "TrimmerName.value", so each item
            // gets its own description.
            return shouldCreateToolTipsForItems
                ? NoiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey(LabelKeyPrefix, TrimmerName + "." + value, "Description")
                : null;
        }

        /// <summary>
        /// With a single item, no graphic is shown. Without ZENTATRA, or in advanced-next mode, each
        /// value gets its own graphic. Otherwise only the prescribed value gets the prescribed
        /// icon.
        /// </summary>
        protected override string GetGraphicKey(string value)
        {
            if (Items.Count > 1)
            {
                if (!IsZentatraEnabled || isAdvancedNext)
                {
                    return TrimmerName + "." + value;
                }
                // The base returns "PrescribedIcon" only for the prescribed value and null
                // otherwise.
                return base.GetGraphicKey(value);
            }

            return null;
        }

        protected override string GetTrimmerId(string newValue)
        {
            var result = base.GetTrimmerId(newValue);

            // On generation 7 or later, every occurrence of the trimmer name in the id gains
            // ".FromGen7", so the undo action is named differently.
            if (SelectionSupport.Value.IsSelectedHiGenerationOrLater(new Version(7, 0)))
            {
                result = result.Replace("BeamFormerAndNoiseReductionTransition", "BeamFormerAndNoiseReductionTransition.FromGen7");
            }

            return result;
        }

        private void CreateInfoIcon()
        {
            if (IsZentatraEnabled)
            {
                InfoIcon = new HierarchicalUIData();
            }
        }

        private void UpdateInfoIcon()
        {
            if (IsZentatraEnabled)
            {
                // The base sets DescriptionKey only when there are two or more items, so the icon
                // is available only in that case.
                InfoIcon.DescriptionKey = DescriptionKey;
                InfoIcon.IsAvailable = DescriptionKey != null;
            }
        }

        public string HighestProfileAvailable
        {
            get { return GetBackingValue<string>(); }
            private set { SetBackingValue(value); }
        }

        protected override void OnTrimmerChanged([NotNull] TrimmerChangedEvent eventData)
        {
            base.OnTrimmerChanged(eventData);

            // A trimmer change can alter the item list, so the last profile is read again.
            UpdateHighestProfileAvailable();
        }

        private void UpdateHighestProfileAvailable()
        {
            // The Id of the last item in sorted order, or null when there are no items.
            HighestProfileAvailable = Items.LastOrDefault()?.Id;
        }

        [ImportingFactory]
        public delegate NoiseReductionTransition Factory(string undoRedoFormat, string labelKeyPrefix, bool isZentatraEnabled, bool shouldCreateToolTipsForItems, bool isAdvancedNext);
    }
}
