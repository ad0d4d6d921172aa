/*
 * Models one tinnitus band grid made of a Left and a Right TinnitusSideGrid built from the same
 * trimmer configurations, identified by its GridName and flagged IsActive when it is the grid
 * being shown. While CanModifySignalLevel is set, each mouse-wheel step changes the trimmers
 * behind the selected cells of each enabled side, and the undo/redo label depends on the step's
 * direction. When side selection is coupled and the grid is active, it publishes the selected
 * frequency range of each side for graph highlighting. TinnitusGridState supplies the grid's state
 * logic, and its persist call does nothing.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.GenieViews.TinnitusBroadbandSounds
{
    [Export(typeof(TinnitusGrid))]
    public class TinnitusGrid : TrimmerBasedBinauralGrid<TinnitusGridsResolutionSelectorFactory>
    {
        bool isActive;

        [ImportingConstructor]
        public TinnitusGrid(GridName gridName, TrimmerConfiguration[] trimmerConfigurations, Lazy<ITrimmerManager> trimmerManager, Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager, Lazy<IFittingSupport> fittingSupport, Lazy<ISelectionSupport> selectionSupport, Lazy<IEventAggregator> eventAggregator,
            Lazy<IGridResolution<TinnitusGridsResolutionSelectorFactory>> gridResolution, TinnitusSideGrid.Factory tinnitusSideGridFactory, TinnitusGridState.Factory tinnitusGridStateFactory)
            : base(trimmerManager, undoRedoManager, programManager, fittingSupport, selectionSupport, eventAggregator, gridResolution, 
           () => tinnitusGridStateFactory())
        {
            GridName = gridName;
            // Both sides share the same trimmerConfigurations array and are stored as
            // TrimmerBasedGridData.
            Left = (TrimmerBasedGridData)tinnitusSideGridFactory(StrictSide.Left, trimmerConfigurations);
            Right = (TrimmerBasedGridData)tinnitusSideGridFactory(StrictSide.Right, trimmerConfigurations);
        }

        public bool IsActive
        {
            get => isActive;
            // Raises change notification on every set, even when the value is unchanged;
            // SafeSetActiveState skips same-value sets.
            set
            {
                isActive = value;
                RaisePropertyChanged(nameof(IsActive));
            }
        }

        /// <summary>
        /// A plain flag checked by OnMouseWheel; unlike TinnitusSideGrid.CanModifySignalLevel,
        /// setting it does not refresh the enabled state.
        /// </summary>
        public bool CanModifySignalLevel { get; set; }

        public GridName GridName { get; }

        #region Event subscription/unsubscription

        /// <summary>
        /// Adds mouse-wheel handling on top of the base subscriptions; UnsubscribeFromEvents
        /// removes it again.
        /// </summary>
        public override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            SubscribeToEvent<MouseWheelEvent>(OnMouseWheel);
        }

        public override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<MouseWheelEvent>(OnMouseWheel);
        }

        #endregion Event subscription/unsubscription

        #region UndoRedo

        protected override string UndoRedoActionFormatKey => "String.UndoRedo.Tinnitus.Signal.Format(Step)";

        /// <summary>
        /// A positive delta picks the Increased label, and zero or a negative delta picks
        /// Decreased.
        /// </summary>
        protected override string GetUndoRedoActionKey(int delta)
        {
            return delta > 0 ? "String.UndoRedo.Tinnitus.Signal.Increased" : "String.UndoRedo.Tinnitus.Signal.Decreased";
        }

        #endregion UndoRedo

        protected override void OnSelectionCoupled()
        {
            // Inactive grids publish nothing, so only the grid being shown drives the graph
            // highlight.
            if (IsActive)
            {
                foreach (var side in Sides)
                {
                    var selectedItems = side == StrictSide.Left ? LeftSelectedItems : RightSelectedItems;
                    // A null selection is passed on as null to GetSelectedFrequencyRange.
                    var rangeData = this[side].GetSelectedFrequencyRange(selectedItems?.Cast<CellViewModel>().ToList());
                    PublishEvent(new HighlightedGraphCurveDataChangedEvent
                    {
                        FittingSessionId = FittingSupport.SessionId,
                        Side = side,
                        Data = new FrequencyRangeData(rangeData)
                    });
                }
            }
        }

        #region Event handlers

        private void OnMouseWheel(MouseWheelEvent e)
        {
            if (CanModifySignalLevel)
            {
                var delta = e.Step;
                // A disabled side contributes null instead of its selection. For example, with
                // Left disabled and both sides selected, only the Right cells reach
                // ChangeTrimmers.
                var leftSelectedItems = Left.IsEnabled ? LeftSelectedItems?.Cast<CellViewModel>().ToList() : null;
                var rightSelectedItems = Right.IsEnabled ? RightSelectedItems?.Cast<CellViewModel>().ToList() : null;
                ChangeTrimmers(leftSelectedItems, rightSelectedItems, delta);
            }
        }

        #endregion Event handlers

        [ImportingFactory]
        public delegate TinnitusGrid Factory(GridName gridName, TrimmerConfiguration[] trimmerConfigurations);
    }

    [Export(typeof(TinnitusGridState))]
    public class TinnitusGridState : TrimmerBasedBinauralGridStateLogic<TinnitusGridsResolutionSelectorFactory>
    {
        [ImportingConstructor]
        public TinnitusGridState(Lazy<IEventAggregator> eventAggregator) : base(eventAggregator)
        {
        }

        /// <summary>
        /// Overridden as a no-op, so nothing is persisted through this call.
        /// </summary>
        public override void PersistHCPGridState() { }

        [ImportingFactory]
        public delegate TinnitusGridState Factory();
    }
}
