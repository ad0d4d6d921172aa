using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Define properties and methods for any binaural grid in the application which is based on Trimmers.
    /// </summary>
    /// <typeparam name="T">The type of items to display in the grid. Defines grid resolution.</typeparam>
    public abstract class TrimmerBasedBinauralGrid<T> : ObservableSideable<TrimmerBasedGridData>
    {
        /// <summary>
        /// Backing field for the responsible Trimmer Manager.
        /// </summary>
        private readonly Lazy<ITrimmerManager> trimmerManager;

        /// <summary>
        /// Backing field for the responsible Undo Redo Manager.
        /// </summary>
        private readonly Lazy<IUndoRedoManager> undoRedoManager;

        /// <summary>
        /// Backing field for the responsible Program Manager.
        /// </summary>
        private readonly Lazy<IProgramManager> programManager;

        /// <summary>
        /// Backing field for the selected items.
        /// </summary>
        private readonly Sideable<IList> selectedItems = new Sideable<IList>();

        /// <summary>
        /// Backing field for the underlying items.
        /// </summary>
        private readonly Sideable<IList> selectionSourceItems = new Sideable<IList>();

        /// <summary>
        /// Backing field for a flag indicating whether updating is currently suppressed.
        /// </summary>
        private readonly Sideable<bool> suppressUpdatingSelectedItems = new Sideable<bool>();

        /// <summary>
        /// Backing field for the responsible Fitting Support.
        /// </summary>
        private readonly Lazy<IFittingSupport> fittingSupport;

        /// <summary>
        /// Backing field for the responsible Selection Support.
        /// </summary>
        private readonly Lazy<ISelectionSupport> selectionSupport;

        /// <summary>
        /// Backing field for the grid state.
        /// </summary>
        private readonly TrimmerBasedBinauralGridState<T> gridState;

        /// <summary>
        /// Backing field for the connected grid when Brand 2 feature is enabled.
        /// </summary>
        private TrimmerBasedBinauralGrid<T> otherGrid;

        /// <summary>
        /// Event fires when grid is uninitialized.
        /// </summary>
        public event EventHandler GridUninitialized = (sender, args) => { };

        /// <summary>
        /// Initializes a new instance of the <see cref="TrimmerBasedBinauralGrid{T}" /> class.
        /// </summary>
        /// <param name="trimmerManager">The Trimmer Manager service.</param>
        /// <param name="undoRedoManager">The Undo Redo Manager service.</param>
        /// <param name="programManager">The Program Manager service.</param>
        /// <param name="fittingSupport">The Fitting Support service.</param>
        /// <param name="selectionSupport">The Selection Support service.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="gridResolution">The planned underlying resolution of the grid's items.</param>
        /// <param name="gridStateFactory">The factory for <see cref="TrimmerBasedBinauralGridState{T}"/>.</param>
        protected TrimmerBasedBinauralGrid(
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IGridResolution<T>> gridResolution,
            Func<TrimmerBasedBinauralGridState<T>> gridStateFactory = null)
            : base(eventAggregator)
        {
            this.GridResolution = gridResolution.Value;
            this.trimmerManager = trimmerManager;
            this.undoRedoManager = undoRedoManager;
            this.programManager = programManager;
            this.fittingSupport = fittingSupport;
            this.selectionSupport = selectionSupport;
            this.gridState = gridStateFactory?.Invoke();
        }

        /// <summary>
        /// Gets the data for the side coupling.
        /// </summary>
        /// <value>Side Coupling View Model data.</value>
        public SideCouplingData SideCoupling { get; private set; }

        /// <summary>
        /// Gets the command to increase the setting value.
        /// </summary>
        /// <value>The command to increase the setting value.</value>
        public ICommand Increase { get; private set; }

        /// <summary>
        /// Gets the command to decrease the setting value.
        /// </summary>
        /// <value>The command to decrease the setting value.</value>
        public ICommand Decrease { get; private set; }

        /// <summary>
        /// Gets the planned underlying resolution of the grid's items.
        /// </summary>
        /// <value>The planned underlying resolution of the grid's items.</value>
        public IGridResolution<T> GridResolution { get; }

        /// <summary>
        /// Gets or sets the selected items of the right side.
        /// </summary>
        /// <value>The right side's selected items.</value>
        public IList RightSelectedItems
        {
            get => this.selectedItems.Right;
            set => this.SetSelection(StrictSide.Right, value);
        }

        /// <summary>
        /// Gets or sets the selected items of the left side.
        /// </summary>
        /// <value>The left side's selected items.</value>
        public IList LeftSelectedItems
        {
            get => this.selectedItems.Left;
            set => this.SetSelection(StrictSide.Left, value);
        }

        /// <summary>
        /// Gets the Trimmer Manager.
        /// </summary>
        /// <value>The trimmer manager.</value>
        protected ITrimmerManager TrimmerManager => this.trimmerManager.Value;

        /// <summary>
        /// Gets the Program Manager.
        /// </summary>
        /// <value>The program manager.</value>
        protected IProgramManager ProgramManager => this.programManager.Value;

        /// <summary>
        /// Gets the Fitting Support.
        /// </summary>
        /// <value>The fitting support.</value>
        protected IFittingSupport FittingSupport => this.fittingSupport.Value;

        /// <summary>
        /// Gets the currently active program slot.
        /// </summary>
        /// <value>The active program slot.</value>
        protected ProgramSlot ProgramSlot { get; private set; }

        /// <summary>
        /// Gets the side which was last used to define selection.
        /// </summary>
        /// <value>Master side.</value>
        protected StrictSide MasterSelectedSide { get; private set; }

        /// <summary>
        /// Initializes the view model and connects it to its underlying data.
        /// </summary>
        /// <param name="sideCouplingData">The side coupling data.</param>
        public virtual void Initialize(SideCouplingData sideCouplingData)
        {
            this.Initialize(sideCouplingData, null);
        }

        /// <summary>
        /// Initializes the specified side coupling and other grid ViewModel.
        /// </summary>
        /// <param name="sideCouplingData">The side coupling data.</param>
        /// <param name="otherBrandGrid">Other <see cref="TrimmerBasedBinauralGrid{T}"/> to use as a second source of trimmer information</param>
        public virtual void Initialize(SideCouplingData sideCouplingData, TrimmerBasedBinauralGrid<T> otherBrandGrid)
        {
            this.SideCoupling = sideCouplingData;
            this.SideCoupling.Initialize();
            // A null SideCoupling would already have thrown on the line above, so the null
            // fallback here never changes the outcome.
            this.SetSideCoupling(this.SideCoupling?.IsSideCouplingOn ?? false);
            this.otherGrid = otherBrandGrid;
            // The state is registered before Reinitialize, which is where LoadGridState is called
            // after the headers have been rebuilt.
            this.gridState?.Register(this);
            this.Reinitialize();
        }

        /// <summary>
        /// Uninitializes the view model and isolates it from its underlying data.
        /// </summary>
        public virtual void Uninitialize()
        {
            this.GridUninitialized.Invoke(this, EventArgs.Empty);
            this.SideCoupling.Uninitialize();
        }

        /// <summary>
        /// Reinitializes the data mode of the view model from its underlying data.
        /// </summary>
        public virtual void Reinitialize()
        {
            // Handlers are removed from the old headers before the side data rebuilds them, so
            // stale headers cannot keep calling back into this grid.
            this.UnsubscribeFromColumnHeaders();
            this.UnsubscribeFromRowHeaders();

            // The active program is looked up again on every rebuild, so later path matching and
            // filtering use the program active now.
            var sessionId = this.fittingSupport.Value.SessionId;
            this.ProgramSlot = this.programManager.Value.GetActiveProgram(sessionId);
            // Commands are recreated on each rebuild, so bindings must re-read Increase and
            // Decrease after Reinitialize.
            this.Increase = this.CreateIncreaseCommand();
            this.Decrease = this.CreateDecreaseCommand();

            // Equal units, including both null, take the single combined query; different units
            // need a separate query per side because the query path carries one unit.
            if (this.Left?.Unit == this.Right?.Unit)
            {
                // ReinitializeGridBinaural throws if either side is null, so equal units with one
                // side missing ends here with an exception.
                this.ReinitializeGridBinaural(sessionId, this.Left, this.Right);
            }
            else
            {
                this.ReinitializeGrid(sessionId, this.Left);
                this.ReinitializeGrid(sessionId, this.Right);
            }

            // Saved expanded and hidden states are applied before enable states are computed,
            // because item and header enablement depends on IsExpanded.
            this.gridState?.LoadGridState();
            this.ReinitializeColumnsEnableState(this.Left);
            this.ReinitializeColumnsEnableState(this.Right);

            this.SubscribeToColumnHeaders();
            this.SubscribeToRowHeaders();
            // The previous unfiltered selection is matched against the rebuilt cells by row,
            // column and group, since the cell objects themselves are replaced.
            this.PreserveSelection(this.selectionSourceItems.Left, StrictSide.Left);
            this.PreserveSelection(this.selectionSourceItems.Right, StrictSide.Right);
        }

        /// <summary>
        /// Subscribes to events.
        /// </summary>
        public virtual void SubscribeToEvents()
        {
            this.SubscribeToEvent<InstrumentSettingsRequerySuggestedEvent>(this.OnInstrumentSettingsRequerySuggested);
            this.SubscribeToEvent<TrimmerChangedEvent>(this.OnTrimmerChanged);
            this.SideCoupling.StateChanged += this.OnSideCouplingStateChanged;
            this.gridState?.SubscribeToEvents();
        }

        /// <summary>
        /// Unsubscribes from events.
        /// </summary>
        public virtual void UnsubscribeFromEvents()
        {
            this.UnsubscribeFromEvent<InstrumentSettingsRequerySuggestedEvent>(this.OnInstrumentSettingsRequerySuggested);
            this.UnsubscribeFromEvent<TrimmerChangedEvent>(this.OnTrimmerChanged);
            this.SideCoupling.StateChanged -= this.OnSideCouplingStateChanged;
            this.gridState?.UnsubscribeFromEvents();
        }

        /// <summary>
        /// Applies the specified side coupling state.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event args.</param>
        private void OnSideCouplingStateChanged(object sender, EventArgs e)
        {
            // With nothing selected on either side only the flag is updated; SetSideCoupling would
            // also copy expanded states and re-run coupling from the master side.
            if (this.LeftSelectedItems == null && this.RightSelectedItems == null)
            {
                this.IsSideCouplingOn = this.SideCoupling.IsSideCouplingOn;
            }
            else
            {
                this.SetSideCoupling(this.SideCoupling.IsSideCouplingOn);
            }
        }

        /// <summary>
        /// Couples the items inside of the left and right grid data,
        /// and sets the IsSideCouplingOn flag accordingly.
        /// </summary>
        /// <param name="isSideCoupled">A value indicating
        /// whether side coupling is on.</param>
        public virtual void SetSideCoupling(bool isSideCoupled)
        {
            // The flag is set first because CoupleIsExpanded and CoupleSelection both read it;
            // with the old value they would copy, or skip, under the previous coupling state.
            this.IsSideCouplingOn = isSideCoupled;
            
            if (this.IsSideCouplingOn
                && this.Left.ColumnHeaders != null
                && this.Right.ColumnHeaders != null)
            {
                // Headers are paired by position, so only the first min(left, right) columns are
                // coupled; with 5 left and 4 right columns the fifth left column keeps its state.
                // Left takes the right header's expanded state.
                for (var pos = 0; pos < this.Left.ColumnHeaders.Count && pos < this.Right.ColumnHeaders.Count; ++pos)
                {
                    this.CoupleIsExpanded(this.Left.ColumnHeaders[pos], this.Right.ColumnHeaders[pos]);
                }
            }

            // Runs even when coupling is being switched off, so the destination selection of the
            // master side is cleared in that case.
            this.CoupleSelection(this.MasterSelectedSide);
        }

        /// <summary>
        /// Queries whether any item of the specified side is enabled.
        /// </summary>
        /// <param name="side">The side to query.</param>
        /// <returns><see langword="true"/> if any item is enabled; otherwise, <see langword="false"/>.</returns>
        public virtual bool IsAnyItemEnabled(StrictSide side)
        {
            return this[side]?.Items?.Any(c => c.IsEnabled) == true;
        }

        /// <summary>
        /// Clears the selection.
        /// </summary>
        public void ClearSelection()
        {
            this.LeftSelectedItems = null;
            this.RightSelectedItems = null;
        }

        /// <summary>
        /// Creates the command for increasing the selected items' settings.
        /// </summary>
        /// <returns>An ICommand for increasing the selected items' settings.</returns>
        protected virtual ICommand CreateIncreaseCommand()
        {
            return new UICommand(() => this.UpdateTrimmers(1), () => this.CanUpdateTrimmers("Maximum"))
            {
                Id = "Increase", GraphicKey = "Plus.Icon"
            };
        }

        /// <summary>
        /// Creates the command for decreasing the selected items' settings.
        /// </summary>
        /// <returns>An ICommand for decreasing the selected items' settings.</returns>
        protected virtual ICommand CreateDecreaseCommand()
        {
            return new UICommand(() => this.UpdateTrimmers(-1), () => this.CanUpdateTrimmers("Minimum"))
            {
                Id = "Decrease", GraphicKey = "Minus.Icon"
            };
        }

        /// <summary>
        /// Changes the trimmers of the left and right ViewModels.
        /// Called on user interaction.
        /// Calls undo/redo manager and trimmer manager.
        /// </summary>
        /// <param name="leftItems">The left items to apply the changes to.</param>
        /// <param name="rightItems">The right items to apply the changes to.</param>
        /// <param name="step">The step.</param>
        protected void ChangeTrimmers(IList<CellViewModel> leftItems, IList<CellViewModel> rightItems, int step)
        {
            var trimmerDeltaList = new List<MatrixTrimmerDelta>();
            var affectedSides = new List<StrictSide>();
            
            if (leftItems != null && this.Left != null)
            {
                trimmerDeltaList.AddRange(this.Left.CreateTrimmerDeltas(leftItems, step));
                affectedSides.Add(StrictSide.Left);
            }

            if (rightItems != null && this.Right != null)
            {
                trimmerDeltaList.AddRange(this.Right.CreateTrimmerDeltas(rightItems, step));
                affectedSides.Add(StrictSide.Right);
            }

            // When no side contributes any delta, neither an undo action nor a modification is
            // made, so an empty step leaves no empty entry in the undo history.
            if (trimmerDeltaList.Count > 0)
            {
                var sessionId = this.fittingSupport.Value.SessionId;
                var actionString = this.GetUndoRedoAction(step, affectedSides);
                // Only the first delta's path is checked; a change list whose first trimmer has a
                // program slot is labelled with the programs for the whole action.
                if (!string.IsNullOrEmpty(trimmerDeltaList.First().Path.GetPart(TrimmerPathKey.ProgramSlot)))
                {
                    actionString = UndoRedoActionHelper.ExtendWithProgramsString(this.programManager.Value, actionString, sessionId);
                }

                // The undo action is created before the modification so the undo state is captured
                // ahead of the change the modification triggers.
                this.undoRedoManager.Value.CreateUndoAction(sessionId, actionString);

                this.trimmerManager.Value.ModifyMatrixTrimmer(sessionId, trimmerDeltaList.ToArray());
            }
        }

        /// <summary>
        /// Gets the undo/redo action.
        /// The action for the current gain setting may depend on the current side coupling to emphasize that this side coupling state probably applies to such actions.
        /// </summary>
        /// <param name="delta">The trimmer change</param>
        /// <param name="affectedSides">The affected sides.</param>
        /// <returns>The undo/redo action string.</returns>
        protected virtual string GetUndoRedoAction(int delta, IList<StrictSide> affectedSides)
        {
            var settingKey = this.GetUndoRedoActionKey(delta);
            return UndoRedoActionHelper.GetUndoRedoActionName(this.UndoRedoLabelKey, this.UndoRedoActionFormatKey, affectedSides.ToArray(), settingKey);
        }

        /// <summary>
        /// Gets a value indicating whether side coupling is on.
        /// </summary>
        /// <value><c>true</c> if this instance is side coupling on; otherwise, <c>false</c>.</value>
        protected bool IsSideCouplingOn { get; private set; }

        /// <summary>
        /// Called after the selection has been coupled.
        /// May be used in a derived class to take further actions.
        /// </summary>
        protected virtual void OnSelectionCoupled()
        {
        }

        /// <summary>
        /// Gets the name of the undo redo action label.
        /// </summary>
        /// <value>The name of the action.</value>
        protected virtual string UndoRedoLabelKey => null;

        /// <summary>
        /// Gets the name of the undo redo action format string resource key.
        /// </summary>
        /// <value>The undo/redo action format string resource key.</value>
        protected abstract string UndoRedoActionFormatKey { get; }

        /// <summary>
        /// Gets the name of the undo redo action key.
        /// </summary>
        /// <param name="delta">The trimmer change</param>
        /// <value>The name of the action resource key.</value>
        protected abstract string GetUndoRedoActionKey(int delta);

        /// <summary>
        /// Called when trimmer changed.
        /// </summary>
        /// <param name="eventData">The event data.</param>
        protected virtual void OnTrimmerChanged(TrimmerChangedEvent eventData)
        {
            using (((ISensorLogging)LoggingExtensions.Logger<TrimmerBasedBinauralGrid<T>>()).CreatePerformanceSensor("EventHandler", $"{nameof(TrimmerChangedEvent)}+{nameof(TrimmerBasedBinauralGrid<T>)}"))
            {
                var sessionId = eventData.FittingSessionId;
                // Changes from other fitting sessions are ignored so a second open session never
                // rebuilds this grid.
                if (sessionId != this.fittingSupport.Value.SessionId)
                {
                    return;
                }

                // Names from both sides are merged so a change on either side is picked up;
                // Distinct keeps names shared by both sides from being listed twice.
                var knownNames = this.Left.TrimmerAllNames.Concat(this.Right.TrimmerAllNames).Distinct().ToArray();

                // Only consider relevant modifications of binaural grids
                var relevantModifications = eventData.TrimmerPath.Where(c => this.IsPathCorrect(c, knownNames)).ToArray();
                if (relevantModifications.Length > 0)
                {
                    // Update the trimmers
                    var trimmers = this.GetMatrixTrimmers(sessionId, relevantModifications);
                    if (trimmers.Length > 0)
                    {
                        // Each side only receives trimmers matching its own side, current program
                        // and unit, so one fetch serves both sides.
                        this.Left.Update(this.Filter(trimmers, StrictSide.Left, this.Left.Unit, knownNames).ToArray());
                        this.Right.Update(this.Filter(trimmers, StrictSide.Right, this.Right.Unit, knownNames).ToArray());
                        // A selection left on a fully disabled side would still feed Increase and
                        // Decrease, so it is dropped.
                        if (!this.Left.IsEnabled)
                        {
                            // if the whole grid is disabled, we want
                            // to ensure there is no selected item left on left side
                            if (this.LeftSelectedItems?.Count > 0)
                            {
                                this.LeftSelectedItems = null;
                                this.RaisePropertyChanged(nameof(this.LeftSelectedItems));
                            }
                        }
                        if (!this.Right.IsEnabled)
                        {
                            // if the whole grid is disabled, we want
                            // to ensure there is no selected item left on right side
                            if (this.RightSelectedItems?.Count > 0)
                            {
                                this.RightSelectedItems = null;
                                this.RaisePropertyChanged(nameof(this.RightSelectedItems));
                            }
                        }

                        // Enable states of the commands depend on the values just updated, so WPF
                        // is asked to re-evaluate CanExecute.
                        CommandManager.InvalidateRequerySuggested();
                        this.ReinitializeColumnsEnableState(this.Left);
                        this.ReinitializeColumnsEnableState(this.Right);
                    }
                }

                // Refresh rebuilds the whole grid and clears the selection, so it runs even when
                // no relevant trimmer changed.
                if (this.ShouldRefresh(eventData))
                {
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// Queries whether a trimmer change event should result in grid items refreshing.
        /// If call's signature is too broad, shall be overridden.
        /// </summary>
        /// <param name="eventData">Event to be queried.</param>
        /// <returns><see langword="true"/> if trimmer change event should result in grid items refreshing.
        /// Otherwise, <see langword="false"/></returns>
        protected virtual bool ShouldRefresh(TrimmerChangedEvent eventData)
        {
            // by default, we do not want to refresh anything
            return false;
        }

        /// <summary>
        /// Gets the matrix trimmer.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="queries">The query.</param>
        /// <returns>A map of trimmer paths and matrix trimmers.</returns>
        protected virtual MatrixTrimmer[] GetMatrixTrimmers(string sessionId, string[] queries)
        {
            return this.trimmerManager.Value.GetMatrixTrimmers(sessionId, queries);
        }

        /// <summary>
        /// Filters the input selection, so it will contain only enabled items.
        /// </summary>
        /// <param name="value">Input value</param>
        /// <returns>The filtered value.</returns>
        protected virtual IList FilterSelectedItems(IList value)
        {
            if (value == null)
            {
                return null;
            }

            // Every element is cast to CellViewModel, so a selection holding any other type throws
            // here. An empty input gives an empty list, not null.
            return value.Cast<CellViewModel>().Where(cell => cell.IsEnabled).ToList();
        }

        /// <summary>
        /// Reinitializes the view model property.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="sideData">The side data.</param>
        protected void ReinitializeGrid(string sessionId, TrimmerBasedGridData sideData)
        {
            // A side without an instrument keeps its previous data untouched; nothing is queried
            // for it.
            if (sideData == null || !this.selectionSupport.Value.HasInstrument(sideData.Side))
            {
                return;
            }

            // invalidate any cached state
            sideData.InvalidateCache();

            // get the paths for all trimmers that this grid shows
            var testPath = TrimmerPath.Create(SystemPart.Instrument, sideData.Side, ProgramSlot.Prime, sideData.Unit);
            var paths = this.trimmerManager.Value
                            .QueryTrimmerPaths(sessionId, testPath)
                            .Where(p => TrimmerPath.IsMatchingTrimmerPath(p, sideData.Side, this.ProgramSlot, sideData.Unit, sideData.TrimmerAllNames))
                            .ToArray();

            // get the actual trimmers
            var trimmers = this.GetMatrixTrimmers(sessionId, paths);
            var prescribedTrimmers = this.trimmerManager.Value.GetPrescribedMatrixTrimmers(sessionId, paths);

            // populate the element in the sideData structure
            sideData.Initialize(trimmers, prescribedTrimmers);
        }

        /// <summary>
        /// Refreshes the grid.
        /// </summary>
        private void Refresh()
        {
            this.Reinitialize();
            // The selection is cleared after the rebuild, which undoes the selection restored at
            // the end of Reinitialize.
            this.ClearSelection();
        }

        /// <summary>
        /// Sets the selection.
        /// </summary>
        /// <param name="side">The identifying side.</param>
        /// <param name="value">The selection value.</param>
        private void SetSelection(StrictSide side, IList value)
        {
            // Selecting on this grid clears the same side of the connected grid, so at most one of
            // the two grids holds a selection per side; a null value does not clear it, which
            // keeps ClearSelection from cascading back and forth.
            if (this.otherGrid != null && value != null)
            {
                // The connected grid's own coupling still runs for this null, so its other side
                // may be cleared too when it is coupled.
                this.otherGrid.SetSelection(side, null);
            }

            // A coupled write to the other side sets this flag for the source side, so the binding
            // echo from the destination side is dropped here instead of coupling back and
            // overwriting the source selection.
            if (this.suppressUpdatingSelectedItems.Value(side))
            {
                return;
            }

            this.AssignSelectedItems(side, value);

            // A disabled side does not push its selection across, so a selection made on a
            // disabled side cannot select cells on the enabled side.
            if (this[side].IsEnabled)
            {
                this.CoupleSelection(side);
            }
        }

        /// <summary>
        /// Assigns the selected items.
        /// </summary>
        /// <param name="side">The identifying side.</param>
        /// <param name="value">The value.</param>
        private void AssignSelectedItems(StrictSide side, IList value)
        {
            // The unfiltered list is kept apart from the enabled-only list; coupling and
            // PreserveSelection work from the unfiltered one, so disabled cells still map to their
            // counterparts and survive a rebuild.
            this.selectionSourceItems.Assign(side, value);
            this.selectedItems.Assign(side, this.FilterSelectedItems(value));

            switch (side)
            {
                case StrictSide.Left:
                    this.RaisePropertyChanged(nameof(this.LeftSelectedItems));
                    break;
                case StrictSide.Right:
                    this.RaisePropertyChanged(nameof(this.RightSelectedItems));
                    break;
            }
        }

        /// <summary>
        /// Applies the specified source side.
        /// </summary>
        /// <param name="sourceSide">Whether the left or right item list is source.</param>
        private void CoupleSelection(StrictSide sourceSide)
        {
            var destinationSide = sourceSide.Flip();

            // When the destination side is itself mid-coupling, this call is the echo of that pass
            // and is ignored; without this check two coupled sides would keep copying each other's
            // selection.
            if (!this.suppressUpdatingSelectedItems.Value(destinationSide))
            {
                // The source side is flagged before the destination lists change, so any setter
                // re-entry for the destination side returns early in SetSelection rather than
                // starting a second coupling pass in the opposite direction.
                this.suppressUpdatingSelectedItems.Assign(sourceSide, true);

                if ((this[destinationSide]).IsEnabled)
                {
                    var sourceItems = this.selectionSourceItems.Value(sourceSide);
                    // With coupling off the destination selection is cleared rather than kept, so
                    // a previous coupled selection never lingers on the other side after the user
                    // picks a new one.
                    var destinationItems = this.IsSideCouplingOn && sourceItems != null
                                            ? this[destinationSide].FindCorrespondingItems(sourceItems.Cast<CellViewModel>().ToList())
                                            : null;

                    // Only a completed copy updates the master side; SetSideCoupling later
                    // re-couples from this side, so turning coupling on mirrors the last side the
                    // user actually selected on.
                    this.MasterSelectedSide = sourceSide;
                    this.selectionSourceItems.Assign(destinationSide, destinationItems);
                    this.selectedItems.Assign(destinationSide, this.FilterSelectedItems(destinationItems));
                }

                // The flag is cleared before change notifications are raised, so the bindings that
                // read the new lists see a normal state and a later user selection on either side
                // couples again.
                this.suppressUpdatingSelectedItems.Assign(sourceSide, false);
                this.RaisePropertyChanged(nameof(this.LeftSelectedItems));
                this.RaisePropertyChanged(nameof(this.RightSelectedItems));
                this.OnSelectionCoupled();
            }
        }

        /// <summary>
        /// Updates the trimmers.
        /// </summary>
        /// <param name="step">The step.</param>
        private void UpdateTrimmers(int step)
        {
            var leftItems = this.LeftSelectedItems?.Cast<CellViewModel>().ToList();
            var rightItems = this.RightSelectedItems?.Cast<CellViewModel>().ToList();

            this.ChangeTrimmers(leftItems, rightItems, step);
        }

        /// <summary>
        /// Query if any of the selected left or right trimmers is not in the <paramref name="disallowedState"/>.
        /// </summary>
        /// <param name="disallowedState">The state that disables the action.</param>
        /// <returns><c><see langword="true"/></c> if a trimmer can be updated, <c><see langword="false"/></c> otherwise</returns>
        private bool CanUpdateTrimmers(string disallowedState)
        {
            var leftItems = this.LeftSelectedItems?.Cast<CellViewModel>().ToList();
            var rightItems = this.RightSelectedItems?.Cast<CellViewModel>().ToList();

            if (leftItems?.Count > 0 || rightItems?.Count > 0)
            {
                var cells = leftItems != null && rightItems != null ? leftItems.Union(rightItems) : leftItems ?? rightItems;
                return cells.ToList().Any(item => item.ValueState != disallowedState);
            }

            return false;
        }

        /// <summary>
        /// Reinitializes the view model property when both sides are configured identically.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="left">The left side data.</param>
        /// <param name="right">The right side data.</param>
        /// <exception cref="System.InvalidOperationException">
        /// Thrown when <paramref name="left"/>
        /// or <paramref name="right"/> is <see langword="null"/>.
        /// </exception>
        private void ReinitializeGridBinaural(string sessionId, TrimmerBasedGridData left, TrimmerBasedGridData right)
        {
            // The unit comparison in Reinitialize treats two null sides as equal, so this guard is
            // what reports a missing side.
            if (left == null || right == null)
            {
                throw new InvalidOperationException("Both sides shall not be null");
            }

            // invalidate any cached state
            left.InvalidateCache();
            right.InvalidateCache();

            // get the paths for all trimmers that this grid shows
            var testPath = TrimmerPath.Create(SystemPart.Instrument, null, ProgramSlot.Prime, left.Unit);
            var paths = this.trimmerManager.Value.QueryTrimmerPaths(sessionId, testPath)
                            .Where(p => TrimmerPath.IsMatchingTrimmerPath(p, StrictSide.Left, this.ProgramSlot, left.Unit, left.TrimmerAllNames)
                                     || TrimmerPath.IsMatchingTrimmerPath(p, StrictSide.Right, this.ProgramSlot, right.Unit, right.TrimmerAllNames))
                            .ToArray();

            // get the actual trimmers
            var trimmers = this.GetMatrixTrimmers(sessionId, paths);
            var prescribedTrimmers = this.trimmerManager.Value.GetPrescribedMatrixTrimmers(sessionId, paths);

            // populate the element in the trimmerStructure structure
            var leftTrimmers = this.Filter(trimmers, StrictSide.Left, left.Unit, left.TrimmerAllNames).ToArray();
            var rightTrimmers = this.Filter(trimmers, StrictSide.Right, right.Unit, right.TrimmerAllNames).ToArray();
            var leftPrescribed = this.Filter(prescribedTrimmers, StrictSide.Left, left.Unit, left.TrimmerAllNames).ToArray();
            var rightPrescribed = this.Filter(prescribedTrimmers, StrictSide.Right, right.Unit, right.TrimmerAllNames).ToArray();

            // initialize both ViewModels
            left.Initialize(leftTrimmers, leftPrescribed);
            right.Initialize(rightTrimmers, rightPrescribed);
        }

        /// <summary>
        /// Applies the specified is side coupling on flag.
        /// Applies the specified is expanded flag.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event args.</param>
        private void OnExpandedStateChanged(object sender, EventArgs e)
        {
            // The grid state lock wraps the coupled change, so the persisted state reflects both
            // sides once the block ends.
            using (this.gridState?.AcquireLockAndPersist())
            {
                if (this.selectionSupport.Value.IsBinaural)
                {
                    var sourceHeader = (HeaderViewModel)sender;

                    // The sender is searched among right headers first; if absent it is assumed to
                    // be a left header, and IndexOf returning -1 there would throw on the indexer.
                    var columnIndex = this.Right.ColumnHeaders.IndexOf(sourceHeader);
                    var destinationHeader = columnIndex >= 0 ? this.Left.ColumnHeaders[columnIndex] : this.Right.ColumnHeaders[this.Left.ColumnHeaders.IndexOf(sourceHeader)];

                    this.CoupleIsExpanded(destinationHeader, sourceHeader);
                }

                // Only the sender's column is recomputed; the coupled header on the other side
                // gets its enable state from its own event.
                this.SetColumnEnableState((HeaderViewModel)sender);
            }
        }

        /// <summary>
        /// Reinitializes column enable state.
        /// </summary>
        /// <param name="sideData">Side data to set column enable states.</param>
        private void ReinitializeColumnsEnableState(TrimmerBasedGridData sideData)
        {
            foreach (var columnHeader in sideData.ColumnHeaders)
            {
                // IndexOf gives the first match, so a header listed twice would set enable states
                // for the first position only.
                var index = sideData.ColumnHeaders.IndexOf(columnHeader);
                this.SetHeaderEnableState(columnHeader, sideData, index);
                sideData.Items.Where(item => item.ColumnId == index).ForEach(item => this.SetItemEnableState(item, sideData, index, columnHeader.IsExpanded));
            }
        }

        /// <summary>
        /// Sets the column enable state for provided header on all sides.
        /// </summary>
        /// <param name="header">Header to update state.</param>
        private void SetColumnEnableState(HeaderViewModel header)
        {
            foreach (var side in this.Sides)
            {
                var index = this[side].ColumnHeaders.IndexOf(header);
                if (index >= 0)
                {
                    this.SetHeaderEnableState(header, this[side], index);
                    this[side].Items.Where(item => item.ColumnId == index)
                       .ForEach(item => this.SetItemEnableState(item, this[side], index, header.IsExpanded));
                    // A header belongs to one side only, so the search stops at the first side
                    // containing it.
                    break;
                }
            }
        }

        /// <summary>
        /// Updates the header enable state.
        /// Compares the enable state for both left and right internal and collapsed items of specified column parent header item.
        /// </summary>
        /// <param name="header">Header to update state.</param>
        /// <param name="sideData">Side data to set column enable states.</param>
        /// <param name="columnIndex">Index of the header in items.</param>
        private void SetHeaderEnableState(HeaderViewModel header, TrimmerBasedGridData sideData, int columnIndex)
        {
            // Sub-headers in columns that the side data reports as disabled are left out; a header
            // is enabled only if the rest are enabled and it is expanded or its collapsed column
            // is enabled.
            var allChildrenAreEnabled = header.SubHeaders.Where(s => sideData.IsColumnEnabled(s.ColumnId)).All(s => s.IsEnabled);
            header.IsEnabled = allChildrenAreEnabled && (header.IsExpanded || sideData.IsCollapsedColumnEnabled(columnIndex));
        }

        /// <summary>
        /// Updates the item enable state.
        /// Compares the enable state for both left and right internal and collapsed items of specified column parent item.
        /// </summary>
        /// <param name="item">Item to update state.</param>
        /// <param name="sideData">Side data to set column enable states.</param>
        /// <param name="parentColumnIndex">Index of the headers in items.</param>
        /// <param name="isParentExpanded">Is parent expanded when run.</param>
        private void SetItemEnableState(CellViewModel item, TrimmerBasedGridData sideData, int parentColumnIndex, bool isParentExpanded)
        {
            var allChildrenAreEnabled = item.Subitems.Where(s => sideData.IsColumnEnabled(s.ColumnId)).All(s => s.IsEnabled);
            // An empty subitem list counts as all enabled, so such a cell depends only on
            // expansion and the collapsed column state.
            item.IsEnabled = allChildrenAreEnabled && (isParentExpanded || sideData.IsCollapsedColumnEnabled(parentColumnIndex));
        }

        /// <summary>
        /// Applies the specified is expanded flag.
        /// </summary>
        /// <param name="destination">The destination header model.</param>
        /// <param name="source">The source header model.</param>
        private void CoupleIsExpanded(HeaderViewModel destination, HeaderViewModel source)
        {
            // With coupling off, expanded states of the two sides are independent.
            if (this.IsSideCouplingOn)
            {
                destination.IsExpanded = source.IsExpanded;
            }
        }

        /// <summary>
        /// Applies specified is hidden state of the grid row (or check-mark tick) on opposite side is the same when grid is binaural.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="eventArgs">The event args.</param>
        private void OnHiddenStateChanged(object sender, EventArgs eventArgs)
        {
            using (this.gridState?.AcquireLockAndPersist())
            {
                if (this.selectionSupport.Value.IsBinaural)
                {
                    var sourceHeader = (HeaderViewModel)sender;

                    // Same side lookup as for column headers: right first, then left by position.
                    var rowIndex = this.Right.RowHeaders.IndexOf(sourceHeader);
                    var destinationHeader = rowIndex >= 0 ? this.Left.RowHeaders[rowIndex] : this.Right.RowHeaders[this.Left.RowHeaders.IndexOf(sourceHeader)];

                    this.CoupleIsHidden(destinationHeader, sourceHeader);
                }
            }
        }

        /// <summary>
        /// Applies the specified is hidden flag.
        /// </summary>
        /// <param name="destination">The destination header model.</param>
        /// <param name="source">The source header model.</param>
        protected void CoupleIsHidden(HeaderViewModel destination, HeaderViewModel source)
        {
            if (this.IsSideCouplingOn)
            {
                destination.IsHidden = source.IsHidden;
            }
        }

        /// <summary>
        /// Refreshes the grid view.
        /// </summary>
        /// <param name="eventData">Empty data.</param>
        protected virtual void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
        }

        /// <summary>
        /// Subscribes to the both column headers of both the left and right grid model models.
        /// </summary>
        private void SubscribeToColumnHeaders()
        {
            // Unsubscribe checks null sides with ?. but these subscribe lines dereference Left and
            // Right directly, so a side with an instrument must have data here.
            if (this.selectionSupport.Value.HasLeftInstrument && this.Left.ColumnHeaders != null)
            {
                foreach (var header in this.Left.ColumnHeaders)
                {
                    header.IsExpandedStateChanged += this.OnExpandedStateChanged;
                }
            }

            if (this.selectionSupport.Value.HasRightInstrument && this.Right.ColumnHeaders != null)
            {
                foreach (var header in this.Right.ColumnHeaders)
                {
                    header.IsExpandedStateChanged += this.OnExpandedStateChanged;
                }
            }
        }

        /// <summary>
        /// Unsubscribes the column headers of both the left and right grid model to prevent updating.
        /// </summary>
        private void UnsubscribeFromColumnHeaders()
        {
            if (this.selectionSupport.Value.HasLeftInstrument)
            {
                if (this.Left?.ColumnHeaders != null)
                {
                    foreach (var header in this.Left.ColumnHeaders)
                    {
                        header.IsExpandedStateChanged -= this.OnExpandedStateChanged;
                    }
                }
            }

            if (this.selectionSupport.Value.HasRightInstrument)
            {
                if (this.Right?.ColumnHeaders != null)
                {
                    foreach (var header in this.Right.ColumnHeaders)
                    {
                        header.IsExpandedStateChanged -= this.OnExpandedStateChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes to the both row headers of both the left and right grid model models.
        /// </summary>
        private void SubscribeToRowHeaders()
        {
            if (this.selectionSupport.Value.HasLeftInstrument && this.Left.RowHeaders != null)
            {
                foreach (var header in this.Left.RowHeaders)
                {
                    header.IsHiddenStateChanged += this.OnHiddenStateChanged;
                }
            }

            if (this.selectionSupport.Value.HasRightInstrument && this.Right.RowHeaders != null)
            {
                foreach (var header in this.Right.RowHeaders)
                {
                    header.IsHiddenStateChanged += this.OnHiddenStateChanged;
                }
            }
        }

        /// <summary>
        /// Unsubscribes the row headers of both the left and right grid model to prevent updating.
        /// </summary>
        private void UnsubscribeFromRowHeaders()
        {
            if (this.selectionSupport.Value.HasLeftInstrument)
            {
                if (this.Left?.RowHeaders != null)
                {
                    foreach (var header in this.Left.RowHeaders)
                    {
                        header.IsHiddenStateChanged -= this.OnHiddenStateChanged;
                    }
                }
            }

            if (this.selectionSupport.Value.HasRightInstrument)
            {
                if (this.Right?.RowHeaders != null)
                {
                    foreach (var header in this.Right.RowHeaders)
                    {
                        header.IsHiddenStateChanged -= this.OnHiddenStateChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Filter the specified matrix trimmers' path by current program and the side.
        /// </summary>
        /// <param name="input">The set of matrix trimmer to be filtered.</param>
        /// <param name="side">The side that would be modified.</param>
        /// <param name="unit">The unit.</param>
        /// <param name="knownNames">Collection of canonical names of applicable trimmers.</param>
        /// <returns>Filtered set of matrix trimmers.</returns>
        private IEnumerable<MatrixTrimmer> Filter(IEnumerable<MatrixTrimmer> input, StrictSide side, string unit, params string[] knownNames)
        {
            return input.Where(matrixTrimmer => TrimmerPath.IsMatchingTrimmerPath(matrixTrimmer.Path, side, this.ProgramSlot, unit, knownNames));
        }

        /// <summary>
        /// Check if trimmer <paramref name="path"/> is related to active grid trimmers based on side, type, unit, and current grid program.
        /// </summary>
        /// <param name="path">Trimmer path to check.</param>
        /// <param name="gridTrimmers">Collection of canonical names of applicable trimmers.</param>
        /// <returns><see langword="true"/> for path that represents a valid Trimmer, for the current side, type, unit, and current grid program.
        /// Otherwise <see langword="false"/>.</returns>
        private bool IsPathCorrect(string path, params string[] gridTrimmers)
        {
            var trimmerName = path.GetPart(TrimmerPathKey.TrimmerId);
            var trimmerProgramSlot = path.GetPart(TrimmerPathKey.ProgramSlot);

            // A path without a program slot, or with the prime slot, applies to every program, so
            // it counts alongside paths of the active slot.
            return gridTrimmers.Contains(trimmerName) &&
                (trimmerProgramSlot == null || trimmerProgramSlot == ProgramSlot.Prime.ToString() || trimmerProgramSlot == this.ProgramSlot.ToLocatorName());
        }

        /// <summary>
        /// Preserves the selection when instrument is changed.
        /// </summary>
        /// <param name="selection">The selection on the previous instrument.</param>
        /// <param name="side">The identifying side that the selection comes from.</param>
        private void PreserveSelection(IList selection, StrictSide side)
        {
            var cells = selection?.OfType<CellViewModel>().ToArray();

            if (cells?.Length > 0)
            {
                // A restore is only tried when the new grid has at least as many items as were
                // selected.
                var itemsCount = this[side]?.Items?.Count;
                if (itemsCount >= cells.Length)
                {
                    var matchingCells = this[side].Items.Intersect(cells, new CellComparer()).ToArray();
                    // The selection is restored only when every previously selected cell still
                    // exists; a partial match leaves the side's selection unchanged.
                    if (matchingCells.Length == cells.Length)
                    {
                        this.AssignSelectedItems(side, matchingCells);
                    }
                }
            }
        }

        /// <summary>
        /// Comparer object to be used to compare selected <see cref="CellViewModel"/>s, discarding height and position of cell.
        /// </summary>
        private class CellComparer : IEqualityComparer<CellViewModel>
        {
            /// <summary>
            /// Checks if the <see cref="CellViewModel"/> objects are equal:
            /// - <see cref="CellViewModel.GroupId"/>s have equal value,
            /// - <see cref="CellViewModel.ColumnId"/>s have equal value, 
            /// - <see cref="CellViewModel.RowId"/>s have equal value.
            /// </summary>
            /// <param name="x">First <see cref="CellViewModel"/> object to compare.</param>
            /// <param name="y">Second <see cref="CellViewModel"/> object to compare.</param>
            /// <returns><see langword="true"/> if matching <see cref="CellViewModel"/> objects are considered to be equal
            /// Otherwise, <see langword="false"/></returns>
            public bool Equals(CellViewModel x, CellViewModel y)
            {
                // Two nulls compare equal; a null against a cell compares unequal unless the
                // cell's ids are all null too.
                return x?.RowId == y?.RowId && x?.ColumnId == y?.ColumnId && x?.GroupId == y?.GroupId;
            }

            /// <summary>
            /// Returns a hash code for the specified object, ignoring <see cref="CellViewModel.Height"/>
            /// and <see cref="CellViewModel.Position"/> objects.
            /// </summary>
            /// <param name="cell">The <see cref="CellViewModel"/> for which a hash code is to be returned.</param>
            /// <exception cref="ArgumentNullException">The type of <paramref name="cell"/> is a reference type and
            /// <paramref name="cell"/> is <see langword="null"/>.</exception>
            /// <returns>A hash code for the specified object.</returns>
            public int GetHashCode(CellViewModel cell)
            {
                // The hash uses the same three ids as Equals, so equal cells always hash alike;
                // multiplying by 397 spreads row and column before combining. A null cell throws
                // here.
                return ((cell.RowId.GetHashCode() * 397) ^ cell.ColumnId.GetHashCode()) * 397 ^ cell.GroupId.GetHashCode();
            }
        }
    }
}
