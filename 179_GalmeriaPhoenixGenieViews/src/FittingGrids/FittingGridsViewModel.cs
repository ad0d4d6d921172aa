/*
 * Keeps a set of fitting grids for the active fitting session, one per grid resolution, and makes
 * the grid named by the resolution preferences the active one. Initialize creates the preferred
 * grid, builds side coupling (which checks the active grid on demand) and shows the highlight
 * curve on each side. CleanupAfterClosing undoes that work. Events for the active session (program
 * manager state, instrument settings, client age or gender) all save the selection, reinitialize
 * the grids, restore the selection and refresh coupling. Preference changes switch the active grid
 * or push compression ratio and MPO toggles to every grid, and band counts go to the usage logger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
// using Galmeria.Phoenix.Application.CommonUI.Support;
// using Galmeria.Phoenix.BusinessLogic.ExpectedGain;
// using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManagerInterface;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
// using Galmeria.Phoenix.CommonUI.RibbonCommands;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Configuration.FeatureToggles;
// using Galmeria.Phoenix.Configuration.Preferences;
using Galmeria.Phoenix.GenieViews;

namespace Galmeria.Phoenix.GenieViews.FittingGrids
{
    [Export(typeof(FittingGridsViewModel))]
    public class FittingGridsViewModel : PhoenixViewModelBase, ILoggable
    {
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IUsageLogger> usageLogger;
        /// <summary>
        /// Assigned in Initialize rather than the constructor, and passed to each grid's
        /// Initialize, so grids cannot be created before Initialize runs.
        /// </summary>
        private SideCouplingData sideCoupling;
        private readonly SideCouplingData.Factory sideCouplingDataFactory;
        /// <summary>
        /// Its three flags decide both the preferred grid name and whether a newly created grid may
        /// collapse.
        /// </summary>
        private readonly Lazy<IFittingGridsResolutionSelectorFactory<FittingGridsResolutionSelectorFactory>> fittingGridsResolutionSelectorFactory;
        private readonly IFittingGridFactory gridFactory;
        /// <summary>
        /// One entry per grid, in the same index order as Grids; SaveSelection fills it and
        /// LoadSelection reads it back.
        /// </summary>
        private readonly IList<Sideable<IList>> lastSelectedItems;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<ILogging<FittingGridsViewModel>> logging;

        /// <summary>
        /// Null when the optional logging import was not supplied.
        /// </summary>
        public ILogging Logging => logging?.Value;

        public ObservableCollection<FittingGrid> Grids { get; } = new ObservableCollection<FittingGrid>();

        [ImportingConstructor]
        public FittingGridsViewModel(
            IFittingGridFactory fittingGridFactory,
            Lazy<IFittingGridsResolutionSelectorFactory<FittingGridsResolutionSelectorFactory>> fittingGridsResolutionSelectorFactory,
            IViewModelSupport viewModelSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IUsageLogger> usageLogger,
            SideCouplingData.Factory sideCouplingDataFactory,
            Lazy<IPreferenceManager> preferenceManager,
            [Instance(IsOptional = true)] Lazy<ILogging<FittingGridsViewModel>> logging = null)
            : base(viewModelSupport)
        {
            this.logging = logging;

            gridFactory = fittingGridFactory;
            this.selectionSupport = selectionSupport;
            this.sideCouplingDataFactory = sideCouplingDataFactory;
            this.fittingGridsResolutionSelectorFactory = fittingGridsResolutionSelectorFactory;
            this.usageLogger = usageLogger;
            lastSelectedItems = new List<Sideable<IList>>();
            this.preferenceManager = preferenceManager;
        }

        public override void Initialize()
        {
            // The coupling gets a callback rather than a value, so availability is worked out
            // against whichever grid is active each time it is asked.
            sideCoupling = sideCouplingDataFactory(() => IsSideCouplingAvailable, context: SideCouplingContext.FrequencyCompression);

            // No subscription here, because this class's SubscribeToEvents override subscribes
            // every grid already in Grids; grids created later subscribe themselves in
            // InitializeGrid.
            InitializeGrid(GetPreferredGridName(), false);

            base.Initialize();

            foreach (var side in selectionSupport.Value.AvailableSides)
            {
                ToggleHighlightedCurve(side, true);
            }

            // Refreshed after the grid exists, because availability needs an active grid with
            // enabled items on both sides.
            sideCoupling.RefreshState();
            UpdateCollapseGridPanelState();
            // Logs the tool as entered, with the band count of the active grid.
            LogGranularitySelection(true);
        }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();

            // Logged before the grids are uninitialized, since the band count is read from the
            // active grid.
            LogGranularitySelection(false);

            foreach (var grid in Grids)
            {
                grid.Uninitialize();
            }

            // Mirrors Initialize: clears any highlighted range and hides the highlight curve for
            // each side.
            foreach (var side in selectionSupport.Value.AvailableSides)
            {
                RemoveHighlightedAreaOnGraph(side);
                ToggleHighlightedCurve(side, false);
            }
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            SubscribeToEvent<PreferenceChangedEvent>(OnPreferenceChanged);
            SubscribeToEvent<GridSelectionRefreshSuggestedEvent>(OnGridSelectionRefreshSuggested);
            SubscribeToEvent<ClientAgeChangedEvent>(OnClientAgeChangedEvent);
            SubscribeToEvent<ClientGenderChangedEvent>(OnClientGenderChangedEvent);
            // Only grids present at this moment are subscribed.
            foreach (var grid in Grids)
                grid.SubscribeToEvents();
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            UnsubscribeFromEvent<PreferenceChangedEvent>(OnPreferenceChanged);
            UnsubscribeFromEvent<GridSelectionRefreshSuggestedEvent>(OnGridSelectionRefreshSuggested);
            UnsubscribeFromEvent<ClientAgeChangedEvent>(OnClientAgeChangedEvent);
            UnsubscribeFromEvent<ClientGenderChangedEvent>(OnClientGenderChangedEvent);
            foreach (var grid in Grids)
                grid.UnsubscribeFromEvents();
        }

        private void OnPreferenceChanged(PreferenceChangedEvent e)
        {
            // A band resolution change from either preference set can change the preferred grid.
            if (e.Path.Equals(FittingGridsResolutionPreferencesReduced.BandResolutionPath)
                || e.Path.Equals(FittingGridsResolutionPreferences3.BandResolutionPath))
            {
                ClearSelection();
                FittingGrid activeFittingGrid = GetActiveFittingGrid();
                // Captured before InitializeGrid, because the flags must carry over from the
                // previously active grid to the new one.
                var previousActiveGridCompressionToggleState = activeFittingGrid.ShowCompressionRatio;
                var previousActiveGridName = activeFittingGrid.GridName;

                GridName preferredGridName = GetPreferredGridName();
                // Creates or reactivates the preferred grid. The old grid stays active until
                // UpdateCollapseGridPanelState deactivates it, so a newly created grid copies its
                // toggles from the old one.
                InitializeGrid(preferredGridName);

                if (IsFeatureEnabled(FeatureName.DynamicCRandMPOEnabled))
                {
                    // activeFittingGrid still refers to the previous grid, so its compression
                    // ratio and MPO toggles are pushed to every grid.
                    SetCompressionRatio(activeFittingGrid.ShowCompressionRatio);
                    SetMPO(activeFittingGrid.ShowMPO);
                }
                else
                {
                    SynchronizeCompressionRatioToggle(previousActiveGridCompressionToggleState);
                }                

                UpdateCollapseGridPanelState();

                // Logged only on a real change, for example Full to Reduced, not when the
                // preference resolves to the same grid.
                if (previousActiveGridName != preferredGridName)
                    LogGranularitySelection();
            }

            // Runs whether or not the resolution block above ran, applying direct toggle changes
            // to all grids.
            if (IsFeatureEnabled(FeatureName.DynamicCRandMPOEnabled))
            {
                if (e.Path.Equals(FittingGridsControlsPreferencePaths.ShowCompressionRatioPath))
                {
                    var newGridValue = preferenceManager.Value.GetPreference<bool>(FittingGridsControlsPreferencePaths.ShowCompressionRatioPath);
                    SetCompressionRatio(newGridValue);
                }

                if (e.Path.Equals(FittingGridsControlsPreferencePaths.ShowMPOPath))
                {
                    var newGridValue = preferenceManager.Value.GetPreference<bool>(FittingGridsControlsPreferencePaths.ShowMPOPath);
                    SetMPO(newGridValue);
                }
            }
        }

        private void UpdateCollapseGridPanelState()
        {
            GridName preferredGridName = GetPreferredGridName();
            // With Reduced preferred, for example, Collapsed and Full are deactivated; the
            // preferred grid itself was activated earlier by InitializeGrid.
            var gridsToHide = new[] { GridName.Collapsed, GridName.Reduced, GridName.Full }
                .Where(x => x != preferredGridName);

            foreach (GridName grid in gridsToHide)
            {
                SafeSetActiveState(grid, false);
            }

            // In order to show the active grid, its new state might not be already reported to the system due to synchronization performance reasons (e.g. Full and Reduced states).
            sideCoupling.RefreshState();
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            // Events for other fitting sessions are ignored.
            if (eventData.FittingSessionId == ActiveFittingSessionId)
            {
                base.OnInstrumentSettingsRequerySuggested(eventData);
                // The selection is saved before Reinitialize and restored after it, so a user's
                // band selection survives the reinitialization.
                SaveSelection();
                ReinitializeGrids();
                LoadSelection();

                sideCoupling.RefreshState();
            }
        }

        private void OnClientAgeChangedEvent(ClientAgeChangedEvent e)
        {
            if (e.FittingSessionId == ActiveFittingSessionId)
            {
                SaveSelection();
                ReinitializeGrids();
                LoadSelection();

                sideCoupling.RefreshState();
            }
        }

        private void OnClientGenderChangedEvent(ClientGenderChangedEvent e)
        {
            if (e.FittingSessionId == ActiveFittingSessionId)
            {
                SaveSelection();
                ReinitializeGrids();
                LoadSelection();

                sideCoupling.RefreshState();
            }
        }

        protected void OnGridSelectionRefreshSuggested(GridSelectionRefreshSuggestedEvent eventData)
        {
            ClearSelection();
        }

        /// <summary>
        /// Clears the selection in every grid and removes the highlighted areas on the graph.
        /// </summary>
        private void ClearSelection()
        {
            foreach (var fg in Grids)
            {
                fg.ClearSelection();
                // This runs inside the grid loop, so removal events are published once per grid
                // and side; two grids and two sides publish four events.
                selectionSupport.Value.AvailableSides.ForEach(side => RemoveHighlightedAreaOnGraph(side));
            }
        }

        private void ClearDisabledSelection()
        {
            foreach (var fg in Grids)
            {
                // A side with no enabled items loses its selection entirely.
                if (!fg.IsAnyItemEnabled(StrictSide.Left))
                {
                    // Publishing the event is not required because this function is called only when the selected item is removed.
                    fg.LeftSelectedItems = null;
                    RemoveHighlightedAreaOnGraph(StrictSide.Left);
                }

                if (!fg.IsAnyItemEnabled(StrictSide.Right))
                {
                    // Publishing the event is not required because this function is called only when the selected item is removed.
                    fg.RightSelectedItems = null;
                    RemoveHighlightedAreaOnGraph(StrictSide.Right);
                }
            }
        }

        protected virtual void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent eventData)
        {
            if (eventData.FittingSessionId == ActiveFittingSessionId)
            {
                // Runs before SaveSelection, so a side left without enabled items saves null and
                // LoadSelection skips it instead of restoring a selection there.
                ClearDisabledSelection();
                SaveSelection();
                ReinitializeGrids();
                LoadSelection();

                sideCoupling.RefreshState();
            }
        }

        private void ReinitializeGrids()
        {
            // The sensor is disposed when the using block ends, so it measures just the
            // reinitialization loop.
            using (this.Log().CreatePerformanceSensor(nameof(ReinitializeGrids)))
            {
                foreach (var grid in Grids)
                {
                    grid.Reinitialize();
                }
            }
        }

        private void SaveSelection()
        {
            lastSelectedItems.Clear();
            for (int i = 0; i < Grids.Count; i++)
            {
                lastSelectedItems.Add(new Sideable<IList>
                {
                    Left = Grids[i].LeftSelectedItems,
                    Right = Grids[i].RightSelectedItems
                });
            }
        }

        private void LoadSelection()
        {
            // Expects lastSelectedItems to hold an entry for every current grid index, which holds
            // when SaveSelection ran on the same grids. Null or empty saved lists leave the grid's
            // current selection as it is.
            for (int i = 0; i < Grids.Count; i++)
            {
                if (lastSelectedItems[i].Left != null && lastSelectedItems[i].Left.Count > 0)
                {
                    Grids[i].LeftSelectedItems = lastSelectedItems[i].Left;
                }

                if (lastSelectedItems[i].Right != null && lastSelectedItems[i].Right.Count > 0)
                {
                    Grids[i].RightSelectedItems = lastSelectedItems[i].Right;
                }
            }
        }

        private void RemoveHighlightedAreaOnGraph(StrictSide side)
        {
            // A range built from null clears the highlighted area for that side.
            var data = new HighlightedGraphCurveDataChangedEvent { FittingSessionId = ActiveFittingSessionId, Side = side, Data = new FrequencyRangeData(null) };
            PublishEvent(data);
        }

        private void ToggleHighlightedCurve(StrictSide side, bool showCurve)
        {
            var data = new ToggleHighlightedCurveEvent { FittingSessionId = ActiveFittingSessionId, CurveType = UiCurveType.DefaultHighlightCurve, Side = side, ShowCurve = showCurve };
            PublishEvent(data);
        }

        /// <summary>
        /// entered is true from Initialize and false from CleanupAfterClosing.
        /// </summary>
        private void LogGranularitySelection(bool entered)
        {
            var numBands = GetNumberOfBandsInGrid();
            usageLogger.Value.LogFittingBandsSelectionTool(entered, numBands);
        }

        /// <summary>
        /// Logs a change of band resolution while the tool is open, rather than entering or leaving
        /// it.
        /// </summary>
        private void LogGranularitySelection()
        {
            var numBands = GetNumberOfBandsInGrid();
            usageLogger.Value.LogFittingBandsSelection(numBands);
        }

        private int GetNumberOfBandsInGrid()
        {
            // Requires at least one available side, because First throws on an empty sequence.
            // Only that side's band count is reported; with Left and Right available, the left
            // grid's count is used.
            var side = selectionSupport.Value.AvailableSides.First();

            FittingGrid selectedGrid = GetActiveFittingGrid();
            return (side == StrictSide.Left ? selectedGrid.Left : selectedGrid.Right).NumberOfBands;
        }

        /// <summary>
        /// Coupling needs a binaural fitting and an active grid with enabled items on both sides. A
        /// missing active grid gives false.
        /// </summary>
        private bool IsSideCouplingAvailable
        {
            get
            {
                if (selectionSupport.Value.IsMonaural)
                {
                    return false;
                }

                var fittingGrid = GetActiveFittingGrid();
                if (fittingGrid != null &&
                     fittingGrid.IsAnyItemEnabled(StrictSide.Right) &&
                     fittingGrid.IsAnyItemEnabled(StrictSide.Left))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// An existing grid with this name is only reactivated. A new grid is configured,
        /// initialized with the shared side coupling and added to Grids, which keeps grid names
        /// unique.
        /// </summary>
        private void InitializeGrid(GridName gridName, bool subscribeToEvents = true)
        {
            var grid = GetGridByName(gridName);

            if (grid == null)
            {
                grid = gridFactory.Create(gridName);

                if (IsFeatureEnabled(FeatureName.DynamicCRandMPOEnabled))
                {
                    // Copies the toggle from the grid that is currently active. When no grid is
                    // active, as on the first call from Initialize, the stored preference is used
                    // instead.
                    grid.ShowCompressionRatio = GetActiveFittingGrid()?.ShowCompressionRatio ?? preferenceManager.Value.GetPreference<bool>(FittingGridsControlsPreferencePaths.ShowCompressionRatioPath);
                    grid.ShowMPO = GetActiveFittingGrid()?.ShowMPO ?? preferenceManager.Value.GetPreference<bool>(FittingGridsControlsPreferencePaths.ShowMPOPath);
                }
                else
                {
                    // In order to show only CR curve when switching between grids
                    grid.ShowCompressionRatio = GetActiveFittingGrid()?.ShowCompressionRatio ?? false;
                }
                grid.IsActive = true;
                grid.Initialize(sideCoupling);
                // Collapsing is allowed only with extended bands and neither the reduced nor the
                // three-band view, which is when the preferred grid is Full. The value is set only
                // on creation, so a reused grid keeps what it got then.
                grid.GridResolution.CanCollapse = fittingGridsResolutionSelectorFactory.Value.UseExtendedFittingBands && !fittingGridsResolutionSelectorFactory.Value.ShowReducedFittingBands && !fittingGridsResolutionSelectorFactory.Value.Show3CollapsedFittingBands;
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

        private FittingGrid GetGridByName(GridName gridName)
        {
            // SingleOrDefault relies on names being unique; two grids with the same name would
            // make it throw.
            return Grids?.SingleOrDefault(x => x.GridName == gridName);
        }

        private FittingGrid GetActiveFittingGrid()
        {
            // Picks the first active grid in collection order. Between InitializeGrid and
            // UpdateCollapseGridPanelState two grids can be active, and the earlier one wins.
            return Grids?.FirstOrDefault(x => x?.IsActive ?? false);
        }

        /// <summary>
        /// Only grids whose flag differs are changed and redrawn, so grids already in the requested
        /// state see no update call.
        /// </summary>
        private void SetCompressionRatio(bool newValue)
        {
            foreach (FittingGrid grid in Grids)
            {
                if (grid.ShowCompressionRatio != newValue)
                {
                    grid.ShowCompressionRatio = newValue;
                    grid.UpdateCompressionRatio();
                }
            }
        }

        private void SetMPO(bool newValue)
        {
            foreach (FittingGrid grid in Grids)
            {
                if (grid.ShowMPO != newValue)
                {
                    grid.ShowMPO = newValue;
                    grid.UpdateMPO();
                }
            }
        }

        /// <summary>
        /// Used when the DynamicCRandMPOEnabled feature is off. The flag is set first and then the
        /// grid's compression ratio command is executed for each grid that differs.
        /// </summary>
        private void SynchronizeCompressionRatioToggle(bool previousActiveGridCompressionToggleState)
        {
            foreach (FittingGrid grid in Grids)
            {
                if (grid.ShowCompressionRatio != previousActiveGridCompressionToggleState)
                {
                    grid.ShowCompressionRatio = previousActiveGridCompressionToggleState;
                    grid.CompressionRatioCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// A grid that has not been created yet is skipped, and IsActive is assigned only when it
        /// actually changes.
        /// </summary>
        private void SafeSetActiveState(GridName gridName, bool state)
        {
            FittingGrid grid = GetGridByName(gridName);
            if (grid != null && state != grid.IsActive)
            {
                grid.IsActive = state;
            }
        }

        /// <summary>
        /// Show3CollapsedFittingBands takes precedence. Otherwise extended and reduced bands
        /// together give Reduced, and any other combination gives Full; extended bands without
        /// reduced bands, for example, give Full.
        /// </summary>
        private GridName GetPreferredGridName()
        {
            if (fittingGridsResolutionSelectorFactory.Value.Show3CollapsedFittingBands)
                return GridName.Collapsed;

            return fittingGridsResolutionSelectorFactory.Value.UseExtendedFittingBands && fittingGridsResolutionSelectorFactory.Value.ShowReducedFittingBands 
                ? GridName.Reduced 
                : GridName.Full;
        }
    }
}
