/*
 * Backs a stepped volume control with a single matrix trimmer. It looks up the trimmer at Path,
 * copies the first cell of its value and limits into the item, and builds increase and decrease
 * commands that send step deltas back through the trimmer manager. Initialize must run before the
 * commands are used, because it creates them and caches the frequency grid and minimum step that
 * ChangeTrimmer relies on. Trimmer-changed events that match the session, unit, active program,
 * trimmer name and side cause the trimmer to be read again. A change first opens a named undo
 * action, then sends one delta, plus a second for the opposite side when side coupling applies and
 * that trimmer would actually move.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using System;
    using System.Linq;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.ProgramManager;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;


    public abstract class TrimmerBasedVolumeData : VolumeDataItem
    {
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<IUndoRedoManager> undoRedoManager;
        private readonly Lazy<ISideCouplingManager> sideCouplingManager;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        /// <summary>
        /// Taken from the trimmer during initialization and event handling, and copied into every
        /// delta; it stays null until a trimmer has been found.
        /// </summary>
        private FrequencyLevelGrid frequencyGrid;
        /// <summary>
        /// Truncated from the trimmer's MinDelta; it stays 0 until a trimmer is read, so the step
        /// sizes fall back to StepSize.
        /// </summary>
        private int minimumStepSize;

        private const int StepSize = 1;

        protected TrimmerBasedVolumeData(
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<ISelectionSupport> selectionSupport,
            StrictSide? side = null)
        {
            // Both flags start true, and Initialize later recomputes them from the trimmer it
            // finds.
            this.IsEnabled = true;
            this.IsAvailable = true;

            this.TrimmerManager = trimmerManager;
            this.undoRedoManager = undoRedoManager;
            this.eventAggregator = eventAggregator;
            this.sideCouplingManager = sideCouplingManager;
            this.selectionSupport = selectionSupport;
            this.ProgramManager = programManager;
            this.FittingSupport = fittingSupport;
            this.Side = side;
        }


        public abstract string Path { get; }

        protected abstract string UnitName { get; }
        protected abstract string TrimmerName { get; }

        protected abstract string UndoRedoFormatKey { get; }
        /// <summary>
        /// Receives the projected value (current value plus step) and the step, and returns the key
        /// used to label the undo action.
        /// </summary>
        protected abstract string GetValueLabelKey(double value, int delta);
        protected virtual string IncreaseCommandGraphicKey { get; }
        protected virtual string DecreaseCommandGraphicKey { get; }

        public virtual void SubscribeToEvents()
        {
            this.eventAggregator.Value.Subscribe<TrimmerChangedEvent>(this.OnTrimmerChanged);
        }

        public virtual void UnsubscribeFromEvents()
        {
            this.eventAggregator.Value.Unsubscribe<TrimmerChangedEvent>(this.OnTrimmerChanged);
        }

        public virtual void Initialize()
        {
            this.InitializeCommands();

            MatrixTrimmer trimmer = null;

            // A sided item looks up its trimmer only when an instrument is present on that side;
            // otherwise trimmer stays null and the final checks below mark the item unavailable
            // and disabled.
            if (!this.Side.HasValue || this.selectionSupport.Value.HasInstrument(this.Side.Value))
            {
                var sessionId = this.SessionId;

                var trimmerPaths = this.TrimmerManager.Value.QueryTrimmerPaths(sessionId, this.Path);
                var trimmerPath = trimmerPaths.ToArray();
                var trimmers = this.TrimmerManager.Value.GetMatrixTrimmers(sessionId, trimmerPath);

                if (trimmers != null && trimmers.Length > 0)
                {
                    // Only the first trimmer is used; any extra trimmers are only logged.
                    trimmer = trimmers[0];
                    this.Initialize(trimmer);
                    this.IsEnabled = !trimmer.IsReadOnly;
                    this.frequencyGrid = trimmer.Grid;

                    if (trimmers.Length > 1)
                    {
                        this.Logger<TrimmerBasedVolumeData>().Warn("Multiple trimmers has been returned. Expected single trimmer. Path = " + this.Path);
                    }
                }
                else
                {
                    this.IsAvailable = false;
                    this.IsEnabled = false;
                }
            }

            // Both flags are always recomputed here from the overridable checks, so the values set
            // inside the branch above are provisional and subclass overrides decide the final
            // state.
            this.IsAvailable = this.IsTrimmerAvailable(trimmer);
            this.IsEnabled = this.IsTrimmerEnabled(trimmer);
        }

        protected virtual bool IsTrimmerEnabled(MatrixTrimmer trimmer)
        {
            return trimmer != null && !trimmer.IsReadOnly;
        }

        protected virtual bool IsTrimmerAvailable(MatrixTrimmer trimmer)
        {
            return trimmer != null;
        }

        protected virtual SideCouplingContext SideCouplingContext
        {
            get { return SideCouplingContext.Global; }
        }

        protected virtual Coupling CouplingType
        {
            get { return Coupling.Relative; }
        }

        protected virtual string OtherSidePath
        {
            get { return null; }
        }

        protected virtual string UndoRedoLabelKey
        {
            get { return null; }
        }


        protected StrictSide? Side { get; private set; }

        protected Lazy<ITrimmerManager> TrimmerManager { get; private set; }

        protected Lazy<IProgramManager> ProgramManager { get; private set; }

        protected Lazy<IFittingSupport> FittingSupport { get; private set; }
        protected virtual void OnTrimmerChanged(TrimmerChangedEvent eventData)
        {
            // Events for other fitting sessions are ignored.
            if (eventData.FittingSessionId != this.SessionId)
            {
                return;
            }

            // The active program's locator name is compared against the program part of each
            // changed path.
            var activeProgramSlot = this.ProgramManager.Value.GetActiveProgram(eventData.FittingSessionId).ToLocatorName();

            // A changed path is kept only if its unit and trimmer name match, its program part is
            // empty or equals the active program, and, for a sided item, its device part equals
            // the side's string form. A path with no program part passes the program test, so
            // program-independent trimmers are still picked up.
            var trimmerPaths = eventData.TrimmerPath.Where(p =>
            {
                if (TrimmerPath.GetPart(p, TrimmerPathKey.Unit) != this.UnitName)
                {
                    return false;
                }

                if (!string.IsNullOrEmpty(TrimmerPath.GetPart(p, TrimmerPathKey.Program)) && TrimmerPath.GetPart(p, TrimmerPathKey.Program) != activeProgramSlot)
                {
                    return false;
                }

                if (TrimmerPath.GetPart(p, TrimmerPathKey.Trimmer) != this.TrimmerName)
                {
                    return false;
                }

                return !this.Side.HasValue || TrimmerPath.GetPart(p, TrimmerPathKey.Device) == this.Side.Value.ToString();


            }).ToArray();

            // None of the changed paths concern this item, so the trimmer is not read again.
            if (trimmerPaths.Length == 0)
            {
                return;
            }

            var trimmers = this.TrimmerManager.Value.GetMatrixTrimmers(eventData.FittingSessionId, trimmerPaths);
            var trimmer = trimmers.FirstOrDefault();

            // Initialize returns early on a null trimmer, so the value and limits keep their
            // previous contents in that case.
            this.Initialize(trimmer);

            this.IsEnabled = this.IsTrimmerEnabled(trimmer);
            this.IsAvailable = this.IsTrimmerAvailable(trimmer);
            this.frequencyGrid = trimmers[0].Grid;

            if (trimmers.Length > 1)
            {
                this.Logger<TrimmerBasedVolumeData>().Warn("Multiple trimmers has been returned. Expected single trimmer.");
            }
        }


        private void Initialize(MatrixTrimmer trimmer)
        {
            if (trimmer == null)
            {
                return;
            }

            // Only cell [0][0] of the value and limits is read, which matches the single-cell
            // GridSelection sent in deltas. The cast truncates, so a MinDelta of 2.7 becomes 2.
            this.minimumStepSize = (int)trimmer.MinDelta;
            this.Value = trimmer.Value[0][0];
            this.MaximumValue = trimmer.MaxLimit[0][0];
            this.MinimumValue = trimmer.MinLimit[0][0];

            // The commands are refreshed so their can-execute checks are evaluated again against
            // the new value and limits.
            this.IncreaseCommand?.Refresh();
            this.DecreaseCommand?.Refresh();
        }

        private void InitializeCommands()
        {
            // The commands are created only once, so repeated initialization keeps the same
            // instances. The Id is TrimmerName plus ".Increase", followed by the side's ToString
            // when Side is set and by nothing otherwise.
            if (this.IncreaseCommand == null)
            {
                this.IncreaseCommand = new UICommand(() => this.ChangeTrimmer(this.IncreaseStepSize), () => this.CanIncreaseTrimmer(this.IncreaseStepSize))
                {
                    Id = this.TrimmerName + ".Increase" + (this.Side?.ToString() ?? string.Empty),
                    GraphicKey = this.IncreaseCommandGraphicKey,
                };
            }

            if (this.DecreaseCommand == null)
            {
                this.DecreaseCommand = new UICommand(() => this.ChangeTrimmer(this.DecreaseStepSize), () => this.CanDecreaseTrimmer(this.DecreaseStepSize))
                {
                    Id = this.TrimmerName + ".Decrease" + (this.Side?.ToString() ?? string.Empty),
                    GraphicKey = this.DecreaseCommandGraphicKey,
                };
            }
        }

        /// <summary>
        /// The step passed here is negative. For example, with Value 3, MinimumValue 2 and step -2,
        /// the result is 1 &lt; 2, so decreasing is disabled even though the value is above the
        /// minimum.
        /// </summary>
        private bool CanDecreaseTrimmer(int step)
        {
            return this.Value + step >= this.MinimumValue;
        }

        /// <summary>
        /// For example, with Value 8, MaximumValue 10 and step 2, the result is 10 &lt;= 10, so
        /// increasing is allowed; with Value 9 it is refused.
        /// </summary>
        private bool CanIncreaseTrimmer(int step)
        {
            return this.Value + step <= this.MaximumValue;
        }

        private void ChangeTrimmer(int step)
        {
            var sessionId = this.SessionId;

            // These sides are used only to label the undo action.
            var modifiedSides = new System.Collections.Generic.List<StrictSide>();
            if (this.Side.HasValue)
            {
                modifiedSides.Add(this.Side.Value);
            }

            var deltas = new System.Collections.Generic.List<MatrixTrimmerDelta>();

            var delta = new MatrixTrimmerDelta
            {
                Path = this.Path,
                StepNumber = step,
                Grid = this.frequencyGrid,
                GridSelection = new[] { new[] { true } },
            };
            deltas.Add(delta);

            // Coupling runs only for a sided item, and CanCouple also requires an other-side path,
            // a non-monaural selection and coupling to be enabled for this item's context.
            if (this.Side.HasValue && this.CanCouple)
            {
                var trimmerPaths = this.TrimmerManager.Value.QueryTrimmerPaths(sessionId, this.OtherSidePath);
                var trimmers = this.TrimmerManager.Value.GetMatrixTrimmers(sessionId, trimmerPaths);
                var matrixTrimmer = trimmers.FirstOrDefault();

                if (matrixTrimmer != null && !matrixTrimmer.IsReadOnly)
                {
                    if (this.CouplingType == Coupling.Relative)
                    {
                        var currentValue = matrixTrimmer.Value[0][0];
                        var minValue = matrixTrimmer.MinLimit[0][0];
                        var maxValue = matrixTrimmer.MaxLimit[0][0];
                        // The opposite side's target is clamped to its own limits. For example,
                        // current 9, min 0, max 10 and step 2 give a target of 10, so a delta is
                        // added; current 10 gives a target of 10, so no delta is added and that
                        // side is left out of the label. The added delta still carries the
                        // unclamped step.
                        var target = Math.Min(maxValue, Math.Max(minValue, currentValue + step));

                        // Exact equality is avoided because the values are doubles.
                        if (Math.Abs(currentValue - target) > double.Epsilon)
                        {
                            var coupledDelta = new MatrixTrimmerDelta
                            {
                                Path = this.OtherSidePath,
                                Grid = delta.Grid,
                                GridSelection = delta.GridSelection,
                                StepNumber = step,
                            };
                            modifiedSides.Add(this.Side.Value.Flip());

                            deltas.Add(coupledDelta);
                        }
                    }
                    else
                    {
                        // Only relative coupling is handled. Any other type throws before an undo
                        // action is opened or any delta is sent.
                        throw new NotImplementedException("Specified coupling is not implemented: " + this.CouplingType);
                    }
                }
            }

            // An unsided item labels its undo action with all available sides; a sided item uses
            // only the sides that actually receive a delta.
            var affectedSides = !this.Side.HasValue
                ? this.selectionSupport.Value.AvailableSides.ToArray()
                : modifiedSides.ToArray();

            // The label uses the projected value Value + step for this side, without clamping.
            var unitValueKey = new[] { this.GetValueLabelKey(this.Value + step, step) };
            var undoRedoName = UndoRedoActionHelper.GetUndoRedoActionName(this.UndoRedoLabelKey, this.UndoRedoFormatKey, affectedSides, unitValueKey);
            var trimmerPath = deltas.First().Path;
            // Program names are appended to the undo label only when the first delta's path has a
            // program part.
            var programSlot = TrimmerPath.GetPart(trimmerPath, TrimmerPathKey.Program);
            if (!string.IsNullOrEmpty(programSlot))
            {
                undoRedoName = UndoRedoActionHelper.ExtendWithProgramsString(this.ProgramManager.Value, undoRedoName, sessionId);
            }

            // The undo action is opened before the deltas are sent, and both use the same session
            // id.
            this.undoRedoManager.Value.CreateUndoAction(sessionId, undoRedoName);
            this.TrimmerManager.Value.ModifyMatrixTrimmer(sessionId, deltas.ToArray());
        }

        private bool CanCouple
        {
            get
            {
                if (!this.Side.HasValue || string.IsNullOrEmpty(this.OtherSidePath) || this.selectionSupport.Value.IsMonaural)
                {
                    return false;
                }

                if (!this.sideCouplingManager.Value.IsSideCoupled(this.SideCouplingContext))
                {
                    return false;
                }

                return true;
            }
        }

        protected string SessionId
        {
            // Read from fitting support on every access, so every query and modification uses
            // whatever session it currently reports.
            get { return this.FittingSupport.Value.SessionId; }
        }

        /// <summary>
        /// The larger of the trimmer's minimum delta and StepSize. For example, a MinDelta of 3
        /// gives +3 and -3; a MinDelta of 0 gives +1 and -1.
        /// </summary>
        protected virtual int IncreaseStepSize => Math.Max(this.minimumStepSize, StepSize);

        protected virtual int DecreaseStepSize => -Math.Max(this.minimumStepSize, StepSize);
    }
}
