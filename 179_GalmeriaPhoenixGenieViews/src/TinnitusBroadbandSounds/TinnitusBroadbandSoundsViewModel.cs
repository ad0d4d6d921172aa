/*
 * Drives the tinnitus broadband-sound editor. It keeps one TinnitusGrid per band resolution
 * (Collapsed, Reduced, Full) in Grids, creates each grid the first time it is needed, and leaves
 * only the preferred grid active. Initialize builds the preferred grid with subscription turned
 * off, while grids created later by a preference change subscribe as they are created;
 * SubscribeToEvents and UnsubscribeFromEvents walk every grid in Grids. Preference, program-state
 * and instrument-settings events rebuild or re-activate grids, clear cell selection and remove
 * graph highlights through published events. The signal-level permission is pushed down to each
 * grid and its side grids, and entering or leaving the view, or changing resolution, is logged as
 * a band count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.TinnitusManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.GenieViews.FittingGrids;
using Galmeria.Phoenix.GenieViews.Tinnitus;

namespace Galmeria.Phoenix.GenieViews.TinnitusBroadbandSounds
{
    [Export(typeof(TinnitusBroadbandSoundsViewModel))]
    public class TinnitusBroadbandSoundsViewModel : TinnitusSoundsViewModelBase
    {
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IUsageLogger> usageLogger;
        private readonly TinnitusBroadbandNoiseTypes.Factory tinnitusBroadbandNoiseTypesFactory;
        private readonly ITinnitusGridFactory tinnitusGridFactory;
        /// <summary>
        /// Supplies the band-resolution flags (extended bands, reduced, three collapsed) that
        /// GetPreferredGridName and InitializeGrid read. Each use goes through Lazy.Value.
        /// </summary>
        private readonly Lazy<IFittingGridsResolutionSelectorFactory<TinnitusGridsResolutionSelectorFactory>> tinnitusGridsResolutionSelectorFactory;

        /// <summary>
        /// Holds at most one grid per GridName. This class only adds to it, so switching back to an
        /// earlier resolution re-activates the existing grid instead of creating a new one.
        /// </summary>
        public ObservableCollection<TinnitusGrid> Grids { get; } = new ObservableCollection<TinnitusGrid>();

        [ImportingConstructor]
        public TinnitusBroadbandSoundsViewModel(Lazy<IUsageLogger> usageLogger, Lazy<ITinnitusManager> tinnitusManager,
            Lazy<ITrimmerManager> trimmerManager, Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ITinnitusSupport> tinnitusSupport, Lazy<IKnowConnectedSides> connectedSidesInfo, IViewModelSupport viewModelSupport, Lazy<ISelectionSupport> selectionSupport,
            Lazy<IFittingGridsResolutionSelectorFactory<TinnitusGridsResolutionSelectorFactory>> tinnitusGridsResolutionSelectorFactory, 
            TinnitusSignalLevel.Factory tinnitusSignalLevelFactory, TinnitusBroadbandNoiseTypes.Factory tinnitusBroadbandNoiseTypesFactory, TinnitusAmplitudeModulation.Factory tinnitusAmplitudeModulationFactory, SideCouplingData.Factory sideCouplingDataFactory, ITinnitusGridFactory tinnitusGridFactory
           )
            : base(tinnitusManager, trimmerManager, undoRedoManager, programManager, tinnitusSupport, connectedSidesInfo, viewModelSupport, selectionSupport, tinnitusSignalLevelFactory, sideCouplingDataFactory)
        {
            this.usageLogger = usageLogger;
            this.tinnitusGridsResolutionSelectorFactory = tinnitusGridsResolutionSelectorFactory;
            this.selectionSupport = selectionSupport;
            this.tinnitusBroadbandNoiseTypesFactory = tinnitusBroadbandNoiseTypesFactory;
            this.tinnitusGridFactory = tinnitusGridFactory;

            // Created once here, then initialized in Initialize and again after program or
            // instrument-settings changes.
            AmplitudeModulation = tinnitusAmplitudeModulationFactory();
        }

        public TinnitusAmplitudeModulation AmplitudeModulation { get; }

        /// <summary>
        /// Turning settings off also clears selection in every grid and removes graph highlights;
        /// turning it on only forwards the value to the base.
        /// </summary>
        public override bool CanModifySettings
        {
            set
            {
                base.CanModifySettings = value;
                if (value == false)
                {
                    ClearSelection();
                }
            }
            get
            {
                return base.CanModifySettings;
            }
        }

        /// <summary>
        /// Forwards the flag to every existing grid and to each of its side grids. Grids created
        /// later by InitializeGrid still start with CanModifySignalLevel true, whatever this value
        /// is.
        /// </summary>
        public override bool CanModifySignalLevel
        {
            set
            {
                base.CanModifySignalLevel = value;
                foreach (var grid in Grids)
                {
                    grid.CanModifySignalLevel = value;
                    // OfType keeps only the TinnitusSideGrid items, whose setter refreshes their
                    // enabled cells.
                    grid.AsEnumerable().OfType<TinnitusSideGrid>().ForEach(c => c.CanModifySignalLevel = value);
                }
                if (value == false)
                {
                    ClearSelection();
                }
            }
            get => base.CanModifySignalLevel;
        }

        protected override TinnitusNoiseTypes CreateNoiseTypeCollection()
        {
            // Passes the broadband sound names from SupportedNoiseTypes into the factory.
            return tinnitusBroadbandNoiseTypesFactory(SupportedNoiseTypes);
        }

        private string[] noiseTypes;

        protected override IEnumerable<string> SupportedNoiseTypes
        {
            get
            {
                // Read from the tinnitus manager once, for the session that is active at first
                // access, and then cached; later session changes do not refresh it.
                if (noiseTypes == null)
                {
                    noiseTypes = TinnitusManager.Value.GetBroadbandSounds(ActiveFittingSessionId);
                }

                return noiseTypes;
            }
        }

        public override void Initialize()
        {
            // Creates the preferred grid before base.Initialize, with subscribeToEvents false.
            InitializeGrid(GetPreferredGridName(), subscribeToEvents: false);
            base.Initialize();
            AmplitudeModulation.Initialize();

            // Shows the noise curve for each available side while the view is open;
            // CleanupAfterClosing hides it again.
            foreach (var side in selectionSupport.Value.AvailableSides)
            {
                ToggleHighlightedCurve(side, true);
            }

            SideCoupling.RefreshState();
            UpdateCollapseGridPanelState();
            // Logs entry into the tool with the band count of the active grid, which
            // InitializeGrid has just made active.
            LogGranularitySelection(true);
        }

        public override void CleanupAfterClosing()
        {
            // Uninitializes every grid created in Grids, not only the active one, and then clears
            // highlights and hides the noise curve for each side.
            base.CleanupAfterClosing();
            foreach (var grid in Grids)
            {
                grid.Uninitialize();
            }
            foreach (var side in selectionSupport.Value.AvailableSides)
            {
                RemoveHighlightedAreaOnGraph(side);
                ToggleHighlightedCurve(side, false);
            }
            LogGranularitySelection(false);
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            AmplitudeModulation.SubscribeToEvents();
            SubscribeToEvent<GridSelectionRefreshSuggestedEvent>(OnGridSelectionRefreshSuggested);
            SubscribeToEvent<PreferenceChangedEvent>(OnPreferenceChanged);

            // Each grid subscribes to its own events, including the mouse wheel it uses to change
            // levels.
            foreach (var grid in Grids)
            {
                grid.SubscribeToEvents();
            }
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            AmplitudeModulation.UnsubscribeFromEvents();
            UnsubscribeFromEvent<GridSelectionRefreshSuggestedEvent>(OnGridSelectionRefreshSuggested);
            UnsubscribeFromEvent<PreferenceChangedEvent>(OnPreferenceChanged);
            foreach (var grid in Grids)
            {
                grid.UnsubscribeFromEvents();
            }
        }

        protected void OnGridSelectionRefreshSuggested(GridSelectionRefreshSuggestedEvent eventData)
        {
            ClearSelection();
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);
            // Only events for this view's fitting session re-initialize amplitude modulation and
            // every grid.
            if (eventData.FittingSessionId == ActiveFittingSessionId)
            {
                base.OnInstrumentSettingsRequerySuggested(eventData);
                AmplitudeModulation.Initialize();
                ReInitializeGrids();
            }
        }

        protected override void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent eventData)
        {
            base.OnProgramManagerStateChanged(eventData);

            // For the active session, reloads amplitude modulation and clears selection before the
            // grids re-read their trimmers, then refreshes side coupling.
            if (eventData.FittingSessionId == ActiveFittingSessionId)
            {
                AmplitudeModulation.Initialize();
                ClearSelection();
                ReInitializeGrids();
                SideCoupling.RefreshState();
            }
        }

        private void OnPreferenceChanged(PreferenceChangedEvent e)
        {
            // Reacts only to the two tinnitus band-resolution preference paths and ignores other
            // preference changes.
            if (e.Path.Equals(TinnitusGridsResolutionPreferencesReduced.BandResolutionPath) ||
                e.Path.Equals(TinnitusGridsResolutionPreferences3.BandResolutionPath))
            {
                // Captured before switching, so the change is logged only when the preferred grid
                // really differs: Full to Reduced logs, Full to Full does not.
                var oldGridName = GetActiveTinnitusGrid().GridName;

                ClearSelection();
                var gridName = GetPreferredGridName();
                InitializeGrid(gridName);
                // Deactivates the grids that are not preferred. This runs before logging so that
                // GetActiveTinnitusGrid finds only the newly activated grid.
                UpdateCollapseGridPanelState();
                if (oldGridName != gridName)
                {
                    LogGranularitySelection();
                }
            }
        }

        private void RemoveHighlightedAreaOnGraph(StrictSide side)
        {
            // Publishing a FrequencyRangeData built from null is how this view removes the
            // highlighted area for one side.
            this.PublishEvent(new HighlightedGraphCurveDataChangedEvent
            {
                FittingSessionId = ActiveFittingSessionId,
                Side = side,
                Data = new FrequencyRangeData(null)
            });
        }

        private void ToggleHighlightedCurve(StrictSide side, bool showCurve)
        {
            // Shows or hides the noise curve for one side of the active session's graph.
            this.PublishEvent(new ToggleHighlightedCurveEvent
            {
                FittingSessionId = ActiveFittingSessionId,
                CurveType = UiCurveType.Noise,
                Side = side,
                ShowCurve = showCurve
            });
        }

        /// <summary>
        /// Deactivates every existing grid except the preferred one and leaves the preferred grid
        /// untouched. For example, with Reduced preferred, Collapsed and Full are set inactive if
        /// they exist.
        /// </summary>
        private void UpdateCollapseGridPanelState()
        {
            var shownGridName = GetPreferredGridName();
            var unshownGridNames = new[] { GridName.Collapsed, GridName.Reduced, GridName.Full }.Where(x => x != shownGridName);
            foreach (var unshownGridName in unshownGridNames)
            {
                SafeSetActiveState(unshownGridName, false);
            }

            SideCoupling.RefreshState();
        }

        /// <summary>
        /// Creates the named grid on first use; an existing grid is only re-activated and keeps its
        /// subscriptions and state.
        /// </summary>
        private void InitializeGrid(GridName gridName, bool subscribeToEvents = true)
        {
            var grid = GetGridByName(gridName);

            if (grid == null)
            {
                grid = tinnitusGridFactory.Create(gridName);
                grid.IsActive = true;
                grid.Initialize(SideCoupling);
                // Collapsing is allowed only when extended bands are on and neither the reduced
                // nor the three-collapsed view is chosen. For example, Extended true, Reduced
                // false and Show3 false gives the Full grid with collapse allowed. It is set only
                // at creation, so later preference changes do not update it on an existing grid.
                grid.GridResolution.CanCollapse = tinnitusGridsResolutionSelectorFactory.Value.UseExtendedFittingBands &&
                                                  !tinnitusGridsResolutionSelectorFactory.Value.ShowReducedFittingBands &&
                                                  !tinnitusGridsResolutionSelectorFactory.Value.Show3CollapsedFittingBands;
                // New grids always start editable, whatever the view's CanModifySignalLevel is.
                grid.CanModifySignalLevel = true;
                if (subscribeToEvents)
                {
                    grid.SubscribeToEvents();
                }
                Grids.Add(grid);
            }
            else
            {
                grid.IsActive = true;
            }
        }

        private TinnitusGrid GetGridByName(GridName gridName)
        {
            // SingleOrDefault throws if two grids share a name; InitializeGrid avoids this by
            // creating a grid only when none is found.
            return Grids?.SingleOrDefault(x => x.GridName == gridName);
        }

        private void SafeSetActiveState(GridName gridName, bool state)
        {
            var grid = GetGridByName(gridName);
            // Missing grids are skipped, and IsActive is assigned only when it changes, which
            // avoids a redundant property-changed notification.
            if (grid != null && state != grid.IsActive)
            {
                grid.IsActive = state;
            }
        }

        /// <summary>
        /// Three-collapsed takes priority, Reduced needs both extended bands and the reduced
        /// preference, and everything else falls to Full. For example, Show3 false, Extended false
        /// and Reduced true gives Full.
        /// </summary>
        private GridName GetPreferredGridName()
        {
            if (tinnitusGridsResolutionSelectorFactory.Value.Show3CollapsedFittingBands)
            {
                return GridName.Collapsed;
            }

            if (tinnitusGridsResolutionSelectorFactory.Value.UseExtendedFittingBands && tinnitusGridsResolutionSelectorFactory.Value.ShowReducedFittingBands)
            {
                return GridName.Reduced;
            }

            return GridName.Full;
        }

        /// <summary>
        /// Clears selection in every grid, not only the active one. A side whose items are all
        /// disabled also has its selected-items list set to null. Graph highlights are then removed
        /// for each available side.
        /// </summary>
        private void ClearSelection()
        {
            foreach (var grid in Grids)
            {
                grid.ClearSelection();

                if (!grid.IsAnyItemEnabled(StrictSide.Left))
                {
                    grid.LeftSelectedItems = null;
                }

                if (!grid.IsAnyItemEnabled(StrictSide.Right))
                {
                    grid.RightSelectedItems = null;
                }
            }

            selectionSupport.Value.AvailableSides.ForEach(side => { RemoveHighlightedAreaOnGraph(side); });
        }

        private void ReInitializeGrids()
        {
            foreach (var tinnitusGrid in Grids)
            {
                tinnitusGrid.Reinitialize();
            }
        }

        private TinnitusGrid GetActiveTinnitusGrid()
        {
            // Returns the first active grid in insertion order, or null if no grid is active; null
            // entries count as inactive.
            return Grids?.FirstOrDefault(x => x?.IsActive ?? false);
        }

        /// <summary>
        /// Logs entering or leaving the tool; Initialize and CleanupAfterClosing call it.
        /// </summary>
        private void LogGranularitySelection(bool entered)
        {
            var bandsPerOctave = GetNumberOfBandsInGrid();
            usageLogger.Value.LogFittingBandsSelectionTool(entered, bandsPerOctave);
        }

        /// <summary>
        /// Logs a resolution change; it is called only when the preferred grid name has changed.
        /// </summary>
        private void LogGranularitySelection()
        {
            var bandsPerOctave = GetNumberOfBandsInGrid();
            usageLogger.Value.LogFittingBandsSelection(bandsPerOctave);
        }

        /// <summary>
        /// Takes the band count from the active grid's side grid for the first available side. For
        /// example, with only Right available it reads grid.Right.NumberOfBands.
        /// </summary>
        private int GetNumberOfBandsInGrid()
        {
            StrictSide side = selectionSupport.Value.AvailableSides.First();
            var grid = GetActiveTinnitusGrid();
            return (side == StrictSide.Left ? grid.Left : grid.Right).NumberOfBands;
        }
    }
}
