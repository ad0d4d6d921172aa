/*
 * Supplies one pediatric noise-suppression setting to a hierarchical UI. The setting is keyed by a
 * trimmer name and an optional ear side. The base class handles items, selection and undo/redo.
 * This class fills in the trimmer paths under the Intelligent program slot and the
 * NoiseSuppression unit, and resolves header and value label keys through the noise-suppression
 * support's variant-based lookup.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.PediatricSettings
{
    public abstract class PediatricSettingsData : TrimmerBasedHierarchicalUIData
    {
        protected readonly string trimmerName;
        private readonly StrictSide? side;
        /// <summary>
        /// Its Value is read only when a label key is first needed, in GetUndoRedoParameterKeys or
        /// GetValueLabelKey.
        /// </summary>
        private readonly Lazy<INoiseSuppressionSupport> noiseSuppressionSupport;

        protected PediatricSettingsData(
            string trimmerName,
            StrictSide? side,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<Application.ApplicationCore.IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService,
            Lazy<INoiseSuppressionSupport> noiseSuppressionSupport)
            : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService, side)
        {
            this.trimmerName = trimmerName;
            this.side = side;
            // Id starts as the trimmer name, and Initialize may append a suffix to it.
            Id = trimmerName;
            this.noiseSuppressionSupport = noiseSuppressionSupport;
        }

        public override void Initialize()
        {
            base.Initialize();
            // This is checked after base.Initialize has run. With exactly one item, the setting
            // takes that item's label and Id gains "OneItem", so a trimmer named T becomes
            // TOneItem. With zero or several items, Id and Label stay unchanged.
            if (Items.Count == 1)
            {
                Id = Id + "OneItem";
                Label = Items.First().Label;
            }
        }

        public bool IsEnabled => base.IsEnabled;

        /// <summary>
        /// A null side means a binaural setting. A given side selects SystemPart.Right and passes
        /// that side on.
        /// </summary>
        public override string Path => TrimmerPath.Create(
            side != null ? SystemPart.Right : SystemPart.Binaural,
            side,
            ProgramSlot.Intelligent,
            UnitName,
            TrimmerName);

        /// <summary>
        /// This uses the flipped side. When side is null, side?.Flip() is null as well.
        /// </summary>
        protected override string OtherSidePath => TrimmerPath.Create(
            SystemPart.Right,
            side?.Flip(),
            ProgramSlot.Intelligent,
            UnitName,
            TrimmerName);

        protected override string UndoRedoFormatKey => "String.UndoRedo.Format(TrimmerName.TrimmerValue)";

        protected override string UnitName => "NoiseSuppression";

        protected override string TrimmerName => trimmerName;

        protected override string[] GetUndoRedoParameterKeys(ChangeData data)
        {
            // A null change yields an empty key array instead of any lookup.
            if (data == null)
            {
                return Array.Empty<string>();
            }

            var headerKey = noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.PediatricSettings.Features", trimmerName, "Header");
            var valueKey = noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.PediatricSettings.Features", trimmerName, $"{data.NewValue}.Label");
            // The two keys come in a fixed order: the header first, then the label of the new
            // value.
            return new[]
            {
                headerKey,
                valueKey
            };
        }

        protected override string GetValueLabelKey(string value)
        {
            // This uses the same key pattern as the value key in GetUndoRedoParameterKeys, so list
            // labels and undo/redo texts resolve alike.
            return noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.PediatricSettings.Features", trimmerName, $"{value}.Label");
        }

        /// <summary>
        /// Each item's Id is its raw value string.
        /// </summary>
        protected override string GetId(string value) => value;
    }
}
