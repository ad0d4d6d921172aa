/*
 * Binds a toggle command to the NoiseManagement trimmer of the NoiseSuppression unit, at the
 * binaural trimmer path of the first hearing instrument program slot. The constructor looks up a
 * variant-based label key once, through the lazy noise suppression support, and copies it onto the
 * inner ToggleCommand. Value label keys and ids are built straight from the trimmer name and the
 * raw value. The undo/redo format key is asked of the support object each time the property is
 * read. The On and Off overrides give the trimmer value strings for the two toggle states.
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
    /// Exported as non-singleton, so each resolution, normally through Factory, gives a separate
    /// toggle with its own noise suppression key.
    /// </summary>
    [Export(typeof(NoiseManagementToggle), IsSingleton = false)]
    public class NoiseManagementToggle : TrimmerBasedToggleCommand
    {
        private readonly Lazy<INoiseSuppressionSupport> noiseSuppressionSupport;
        /// <summary>
        /// Key prefix passed as the first argument of the label lookup; it is only read in the
        /// constructor.
        /// </summary>
        private string noiseSuppression;

        /// <summary>
        /// The noise suppression string comes from the Factory argument, and the remaining services
        /// go unchanged to the base.
        /// </summary>
        [ImportingConstructor]
        public NoiseManagementToggle(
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
            this.noiseSuppressionSupport = noiseSuppressionSupport;
            this.noiseSuppression = noiseSuppression;

            // Reading Value here creates the lazy support during construction. The key is built
            // from this toggle's noiseSuppression prefix, "NoiseManagement" and "Label".
            this.LabelKey = this.noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey(
                this.noiseSuppression,
                "NoiseManagement",
                "Label");

            // Keeps the command's label equal to this item's label; a later change to LabelKey is
            // not copied over.
            this.ToggleCommand.LabelKey = this.LabelKey;
        }

        /// <inheritdoc />
        public override string Path => TrimmerPath.CreateBinaural(SystemPart.HearingInstrumentProgram, ProgramSlot.HearingInstrumentSlot1, this.UnitName, this.TrimmerName);

        /// <inheritdoc />
        protected override string UnitName => "NoiseSuppression";

        /// <inheritdoc />
        protected override string TrimmerName => "NoiseManagement";

        /// <inheritdoc />
        protected override string UndoRedoFormatKey =>
            this.noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.UndoRedo.NoiseSuppression", "NoiseManagement", "Format(Value)");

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
        /// Callers pass only the noise suppression key; the composition container supplies the
        /// other constructor arguments.
        /// </summary>
        [ImportingFactory]
        public delegate NoiseManagementToggle Factory(string noiseSuppression);
    }
}
