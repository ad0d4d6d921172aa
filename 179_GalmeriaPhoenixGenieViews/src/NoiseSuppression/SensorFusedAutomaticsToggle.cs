/*
 * Binds a toggle command to the SensorFusedAutomatics trimmer of the NoiseSuppression unit, at the
 * binaural path of the first hearing instrument program slot. Unlike the NoiseManagement toggle,
 * the label is built in Initialize and not in the constructor. This lets it switch to a separate
 * key when the selected instrument generation is 7.0 or later. The resulting key is then copied
 * onto the inner ToggleCommand. It shares the "NoiseManagement" sorting context with the
 * NoiseManagement toggle. The On and Off overrides give the trimmer values for the two states.
 */
using System;
using System.Runtime.CompilerServices;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.NoiseSuppression
{
    /// <summary>
    /// Non-singleton export: each Factory call gives a separate toggle.
    /// </summary>
    [Export(typeof(SensorFusedAutomaticsToggle), IsSingleton = false)]
    public class SensorFusedAutomaticsToggle : TrimmerBasedToggleCommand
    {
        private readonly Lazy<INoiseSuppressionSupport> noiseSuppressionSupport;
        /// <summary>
        /// Key prefix for the label lookup; it is read only in Initialize, so it must be set before
        /// Initialize runs, which the constructor does.
        /// </summary>
        private string noiseSuppression;

        [ImportingConstructor]
        public SensorFusedAutomaticsToggle(
            string noiseSuppression,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService,
            Lazy<INoiseSuppressionSupport> noiseSuppressionSupport)
                : base(
                    trimmerManager,
                    undoRedoManager,
                    programManager,
                    sideCouplingManager,
                    eventAggregator,
                    fittingSupport,
                    selectionSupport,
                    sortingService)
        {
            // Only stores the dependencies; no label work happens until Initialize.
            this.noiseSuppressionSupport = noiseSuppressionSupport;
            this.noiseSuppression = noiseSuppression;
        }

        /// <inheritdoc />
        public override void Initialize()
        {
            // The base initializes first. The label is then rebuilt on every Initialize call, so
            // the generation check below uses the selection current at that time.
            base.Initialize();

            this.LabelKey = this.noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey(
                this.noiseSuppression,
                "SensorFusedAutomatics",
                "Label");

            // The generation check compares the selected hearing instrument against version 7.0.
            if (this.SelectionSupport.Value.IsSelectedHiGenerationOrLater(compareToVersion: new Version(7, 0)))
            {
                // String.Replace changes every ".Label" in the key. For example,
                // "X.SensorFusedAutomatics.Label" becomes
                // "X.SensorFusedAutomatics.FromGen7.Label".
                this.LabelKey = this.LabelKey.Replace(".Label", ".FromGen7.Label");
            }

            // Copied after the generation check, so the command shows the same, possibly Gen7, key
            // as this item.
            this.ToggleCommand.LabelKey = this.LabelKey;
        }

        /// <inheritdoc />
        public override string Path => TrimmerPath.CreateBinaural(SystemPart.HearingInstrumentProgram, ProgramSlot.HearingInstrumentSlot1, this.UnitName, this.TrimmerName);

        /// <inheritdoc />
        protected override string UnitName => "NoiseSuppression";

        /// <inheritdoc />
        protected override string TrimmerName => "SensorFusedAutomatics";

        /// <inheritdoc />
        protected override string UndoRedoFormatKey =>
            this.noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.UndoRedo.NoiseSuppression", "SensorFusedAutomatics", "Format(Value)");

        /// <inheritdoc />
        protected override string SortingContext => "NoiseManagement";

        /// <inheritdoc />
        protected override string GetValueLabelKey(string value) => FormattableString.Invariant(
            $"String.NoiseSuppression.{this.TrimmerName}.{value}");

        /// <inheritdoc />
        protected override string GetId(string value) => this.TrimmerName + "." + value;

        /// <summary>
        /// Gets the 'On' value of the trimmer.
        /// </summary>
        protected override string OnValue => "On";

        /// <summary>
        /// Gets the 'Off' value of the trimmer.
        /// </summary>
        protected override string OffValue => "Off";

        /// <summary>
        /// Callers pass only the noise suppression key; the other arguments are composed.
        /// </summary>
        [ImportingFactory]
        public delegate SensorFusedAutomaticsToggle Factory(string noiseSuppression);
    }
}
