/*
 * Tracks the tinnitus maximum-wearing-time trimmer for one side of the instrument in Program1 and
 * decides when it is shown and editable. Initialize reads two flags from the fitting session:
 * whether the safety level is exceeded for this side, and whether tinnitus is switched on.
 * IsAvailable also requires tinnitus to be on, and IsTrimmerAvailable also requires the safety
 * level to be exceeded, each on top of the base class checks. Trimmer change events from the
 * current session refresh both flags. Derived classes choose whether a change also raises a label
 * update.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TinnitusManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;

namespace Galmeria.Phoenix.CommonUI.Support.Tinnitus
{
    /// <summary>
    /// A base class for Tinnitus Max wearing time.
    /// </summary>
    public abstract class TinnitusMaxWearingTimeBase : TrimmerBasedVolumeData
    {
        /// <summary>
        /// Resolved on first access to Value, so the manager is only created once a flag is
        /// actually read.
        /// </summary>
        private readonly Lazy<ITinnitusManager> tinnitusManager;
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;
        /// <summary>
        /// Cached result of the safety check for this side. It is set in Initialize and again when
        /// a max-wearing-time trimmer changes, and it gates IsTrimmerAvailable.
        /// </summary>
        private bool safetyLevelExceeded;
        /// <summary>
        /// Cached tinnitus on/off state for Program1. It is set in Initialize and when an on/off
        /// trimmer changes, and it gates IsAvailable.
        /// </summary>
        private bool isTinnitusOn;

        /// <summary>
        /// Initializes a new instance of the <see cref="TinnitusMaxWearingTimeBase"/> class.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <param name="tinnitusManager">The tinnitus manager.</param>
        /// <param name="trimmerManager">The trimmer manager.</param>
        /// <param name="undoRedoManager">The undo redo manager.</param>
        /// <param name="programManager">The program manager.</param>
        /// <param name="eventAggregator">The event Aggregator</param>
        /// <param name="sideCouplingManager">The side coupling manager.</param>
        /// <param name="fittingSupport">The fitting support.</param>
        /// <param name="selectionSupport">The selection support.</param>
        /// <param name="tinnitusSupport">The tinnitus support.</param>
        protected TinnitusMaxWearingTimeBase(
            StrictSide side,
            Lazy<ITinnitusManager> tinnitusManager,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ITinnitusSupport> tinnitusSupport)
                : base(trimmerManager, undoRedoManager, programManager, fittingSupport, eventAggregator, sideCouplingManager, selectionSupport, side)
        {
            this.tinnitusManager = tinnitusManager;
            this.tinnitusSupport = tinnitusSupport;
        }

        /// <inheritdoc />
        public override void Initialize()
        {
            // Both flags are read before base.Initialize runs, so any override it calls sees this
            // session's values rather than defaults. SideValue throws if no side is set.
            this.safetyLevelExceeded = this.tinnitusManager.Value.IsSafetyLevelExceeded(this.FittingSupport.Value.SessionId, ProgramSlot.Program1).Value(this.SideValue);
            this.isTinnitusOn = this.tinnitusSupport.Value.IsTinnitusOn(this.FittingSupport.Value.SessionId, ProgramSlot.Program1);

            base.Initialize();

            // IsAvailable depends on isTinnitusOn, which was just reloaded, so bindings must be
            // told to re-read it.
            this.RaisePropertyChanged(nameof(this.IsAvailable), nameof(this.Initialize));
        }

        /// <inheritdoc />
        public override bool IsAvailable => this.isTinnitusOn && base.IsAvailable;

        /// <inheritdoc />
        public override string Path =>
            TrimmerPath.Create(SystemPart.Instrument, this.SideValue, ProgramSlot.Program1, this.UnitName, this.TrimmerName);

        /// <summary>
        /// Gets the other side path.
        /// </summary>
        protected override string OtherSidePath =>
            TrimmerPath.Create(SystemPart.Instrument, this.SideValue.Flip(), ProgramSlot.Program1, this.UnitName, this.TrimmerName);

        /// <inheritdoc />
        protected override SideCouplingContext SideCouplingContext => SideCouplingContext.Tinnitus;

        /// <inheritdoc />
        protected override string UnitName => "Tinnitus";

        /// <inheritdoc />
        protected override string TrimmerName => "MaxWearingTime";

        /// <inheritdoc />
        protected override string UndoRedoFormatKey => string.Empty;

        /// <inheritdoc />
        protected override string GetValueLabelKey(double value, int delta)
        {
            // This trimmer has no per-value label, so every value maps to an empty key.
            return string.Empty;
        }

        /// <inheritdoc />
        protected override bool IsTrimmerAvailable(MatrixTrimmer trimmer)
        {
            // For example, if the safety level is not exceeded, the trimmer is unavailable
            // whatever the base class decides.
            return this.safetyLevelExceeded && base.IsTrimmerAvailable(trimmer);
        }

        /// <inheritdoc />
        protected override void OnTrimmerChanged(TrimmerChangedEvent eventData)
        {
            this.HandleOnTrimmerChanged(eventData, false);
        }

        /// <summary>
        /// Handle OnTrimmerChanged configuration depending on the raiseLabelChanged parameter.
        /// </summary>
        /// <param name="eventData">The event data.</param>
        /// <param name="raiseLabelChanged">Send labelChanged event</param>
        protected void HandleOnTrimmerChanged(TrimmerChangedEvent eventData, bool raiseLabelChanged)
        {
            // Events raised for other fitting sessions are ignored.
            if (eventData.FittingSessionId != this.FittingSupport.Value.SessionId)
            {
                return;
            }

            var program = this.ProgramManager.Value.GetActiveProgram(eventData.FittingSessionId);

            // The safety flag is re-read for the active program here, whereas Initialize reads it
            // for Program1.
            if (TinnitusTrimmerHelper.ContainsTinnitusMaxWearingTimeTrimmer(eventData.TrimmerPath, program.ToLocatorName(), this.SideValue.ToString()))
            {
                this.safetyLevelExceeded = this.tinnitusManager.Value.IsSafetyLevelExceeded(eventData.FittingSessionId, program).Value(this.SideValue);
            }

            // This runs after the safety flag refresh, so any availability check made during base
            // handling uses the new value.
            base.OnTrimmerChanged(eventData);

            if (raiseLabelChanged)
            {
                this.RaisePropertyChanged(nameof(this.Label), nameof(this.HandleOnTrimmerChanged));
            }

            // This match uses only the program, not the side, so a change to either side's on/off
            // trimmer reloads the Program1 tinnitus state.
            if (TinnitusTrimmerHelper.ContainsTinnitusOnOffTrimmer(eventData.TrimmerPath, program.ToLocatorName()))
            {
                this.isTinnitusOn = this.tinnitusSupport.Value.IsTinnitusOn(this.FittingSupport.Value.SessionId, ProgramSlot.Program1);
                this.RaisePropertyChanged(nameof(this.IsAvailable), nameof(this.HandleOnTrimmerChanged));
            }
        }

        /// <summary>
        /// Unwraps the nullable Side and throws InvalidOperationException when it has no value.
        /// Path, Initialize and event handling therefore fail immediately without a side.
        /// </summary>
        private StrictSide SideValue
        {
            get
            {
                if (!this.Side.HasValue)
                {
                    throw new InvalidOperationException("Side is not specified");
                }

                return this.Side.Value;
            }
        }
    }
}
