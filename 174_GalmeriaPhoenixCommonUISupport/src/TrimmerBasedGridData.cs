using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Trimmer search bases grid.
    /// </summary>
    public abstract class TrimmerBasedGridData : NotifyPropertyChanged
    {
        private readonly Lazy<ISelectionSupport> selectionSupport;
        /// <summary>
        /// The row index class.
        /// </summary>
        private class RowIndex
        {
            /// <summary>
            /// Gets or sets the index.
            /// </summary>
            /// <value>
            /// The index.
            /// </value>
            public int Index { get; set; }
            /// <summary>
            /// Gets or sets the index of the trimmer.
            /// </summary>
            /// <value>
            /// The index of the trimmer.
            /// </value>
            public int TrimmerIndex { get; set; }
        }

        private MatrixTrimmer[] trimmers;
        private MatrixTrimmer[] trimmersCollapsed;
        private MatrixTrimmer[] prescribedTrimmers;
        private MatrixTrimmer[] prescribedTrimmersCollapsed;
        private MatrixTrimmer[] fullTrimmers;
        private bool[][] enabledFrequencies;
        private bool[][] enabledFrequenciesCollapsed;

        /// <summary>
        /// Get row names for specified trimmer.
        /// </summary>
        /// <param name="trimmerIndex">Current trimmer.</param>
        /// <param name="levels">Levels for specified trimmer.</param>
        /// <returns>An array of row names.</returns>
        protected abstract string[] GetRowHeadersNames(int trimmerIndex, double[] levels);

        /// <summary>
        /// Get ordered level indexes for specified trimmer.
        /// </summary>
        /// <param name="trimmerIndex">Current trimmer.</param>
        /// <param name="levels">Levels for specified trimmer.</param>
        /// <returns>An ordered array of level indexes.</returns>
        protected abstract IEnumerable<int> GetOrderedLevelIndexes(int trimmerIndex, double[] levels);

        /// <summary>
        /// Get UI row index for specified trimmer.
        /// </summary>
        /// <param name="trimmerIndex">Current trimmer.</param>
        /// <param name="levelIndex">Level index for specified trimmer.</param>
        /// <param name="levels">Levels for specified trimmer.</param>
        /// <returns>Row index in grid.</returns>
        protected abstract int GetUiRowIndex(int trimmerIndex, int levelIndex, double[] levels);

        /// <summary>
        /// Get level index for specified trimmer.
        /// </summary>
        /// <param name="trimmerIndex">Current trimmer.</param>
        /// <param name="uiRowIndex">UI row index for specified trimmer.</param>
        /// <param name="levels">Levels for specified trimmer.</param>
        /// <returns>Level index in grid.</returns>
        protected abstract int GetLevelIndex(int trimmerIndex, int uiRowIndex, double[] levels);

        /// <summary>
        /// Get collapsed column headers names for specified band context.
        /// </summary>
        /// <param name="length">Number of collapsed bands.</param>
        /// <param name="fittingBandContext">Fitting band context.</param>
        /// <returns>An array of column header names.</returns>
        protected abstract string[] GetCollapsedColumnHeaders(int length, string fittingBandContext);

        /// <summary>
        /// Gets or sets the trimmer configurations.
        /// </summary>
        /// <value>
        /// The trimmer configurations.
        /// </value>
        public abstract TrimmerConfiguration[] TrimmerConfigurations { get; set; }

        /// <summary>
        /// Get unit that should be passed to ConvertToDisplayValue().
        /// </summary>
        public abstract string Unit { get; }

        /// <summary>
        /// Gets the trimmers.
        /// </summary>
        /// <value>
        /// The trimmers.
        /// </value>
        protected MatrixTrimmer[] Trimmers
        {
            get
            {
                return trimmers ?? (trimmers = new MatrixTrimmer[TrimmerConfigurations.Length]);
            }
        }

        /// <summary>
        /// Gets the trimmers collapsed.
        /// </summary>
        /// <value>
        /// The trimmers collapsed.
        /// </value>
        protected MatrixTrimmer[] TrimmersCollapsed
        {
            get
            {
                return trimmersCollapsed ?? (trimmersCollapsed = new MatrixTrimmer[TrimmerConfigurations.Length]);
            }
        }

        /// <summary>
        /// Gets the prescribed trimmers.
        /// </summary>
        /// <value>
        /// The prescribed trimmers.
        /// </value>
        protected MatrixTrimmer[] PrescribedTrimmers
        {
            get
            {
                return prescribedTrimmers ?? (prescribedTrimmers = new MatrixTrimmer[TrimmerConfigurations.Length]);
            }
        }

        /// <summary>
        /// Gets the prescribed trimmers collapsed.
        /// </summary>
        /// <value>
        /// The prescribed trimmers collapsed.
        /// </value>
        protected MatrixTrimmer[] PrescribedTrimmersCollapsed
        {
            get
            {
                return prescribedTrimmersCollapsed ?? (prescribedTrimmersCollapsed = new MatrixTrimmer[TrimmerConfigurations.Length]);
            }
        }

        /// <summary>
        /// Gets the full trimmers.
        /// </summary>
        /// <value>
        /// The full trimmers.
        /// </value>
        protected MatrixTrimmer[] FullTrimmers
        {
            get { return fullTrimmers ?? (fullTrimmers = new MatrixTrimmer[TrimmerConfigurations.Length]); }
        }

        /// <summary>
        /// Gets the enabled frequencies.
        /// </summary>
        /// <value>
        /// The enabled frequencies.
        /// </value>
        protected bool[][] EnabledFrequencies
        {
            get { return enabledFrequencies ?? (enabledFrequencies = new bool[TrimmerConfigurations.Length][]); }
        }

        /// <summary>
        /// Gets the enabled frequencies collapsed.
        /// </summary>
        /// <value>
        /// The enabled frequencies collapsed.
        /// </value>
        protected bool[][] EnabledFrequenciesCollapsed
        {
            get { return enabledFrequenciesCollapsed ?? (enabledFrequenciesCollapsed = new bool[TrimmerConfigurations.Length][]); }
        }

        /// <summary>
        /// Gets the value state maximum.
        /// </summary>
        /// <value>
        /// The value state maximum.
        /// </value>
        public const string ValueStateMaximum = "Maximum";
        
        /// <summary>
        /// Gets the value state part maximum.
        /// </summary>
        /// <value>
        /// The value state part maximum.
        /// </value>
        public const string ValueStatePartMaximum = "PartMaximum";
        
        /// <summary>
        /// Gets the value state normal.
        /// </summary>
        /// <value>
        /// The value state normal.
        /// </value>
        public const string ValueStateNormal = "Normal";
        
        /// <summary>
        /// Gets the value state part minimum.
        /// </summary>
        /// <value>
        /// The value state part minimum.
        /// </value>
        public const string ValueStatePartMinimum = "PartMinimum";
        
        /// <summary>
        /// Gets the value state minimum.
        /// </summary>
        /// <value>
        /// The value state minimum.
        /// </value>
        public const string ValueStateMinimum = "Minimum";

        /// <summary>
        /// Gets the side.
        /// </summary>
        /// <value>
        /// The side.
        /// </value>
        public StrictSide Side { get; }
        /// <summary>
        /// Gets the number of bands.
        /// </summary>
        /// <value>
        /// The number of bands.
        /// </value>
        public int NumberOfBands
        {
            get { return GetBackingValue<int>(); }
            protected set { SetBackingValue(value); }
        }
        /// <summary>
        /// Gets the fitting band context.
        /// </summary>
        /// <value>
        /// The fitting band context.
        /// </value>
        public string FittingBandContext
        {
            get { return GetBackingValue<string>(); }
            protected set { SetBackingValue(value); }
        }
        /// <summary>
        /// Gets the crossover frequencies.
        /// </summary>
        /// <value>
        /// The crossover frequencies.
        /// </value>
        public UICollection<int> CrossoverFrequencies
        {
            get { return GetBackingValue<UICollection<int>>(); }
            private set { SetBackingValue(value); }
        }
        /// <summary>
        /// Gets the row headers.
        /// </summary>
        /// <value>
        /// The row headers.
        /// </value>
        public UICollection<HeaderViewModel> RowHeaders
        {
            get { return GetBackingValue<UICollection<HeaderViewModel>>(); }
            private set { SetBackingValue(value); }
        }
        /// <summary>
        /// Gets the matrix header.
        /// </summary>
        /// <value>
        /// The matrix header.
        /// </value>
        public HeaderViewModel MatrixHeader
        {
            get { return GetBackingValue<HeaderViewModel>(); }
            private set { SetBackingValue(value); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is available.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is available; otherwise, <c>false</c>.
        /// </value>
        public bool IsAvailable
        {
            get { return GetBackingValue<bool>(); }
            private set { SetBackingValue(value); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnabled
        {
            get { return GetBackingValue<bool>(); }
            private set { SetBackingValue(value); }
        }

        /// <summary>
        /// Gets the trimmer names.
        /// </summary>
        /// <value>
        /// The trimmer names.
        /// </value>
        public string[] TrimmerNames
        {
            get { return trimmerNames ?? (trimmerNames = TrimmerConfigurations.Select(tc => tc.TrimmerName).ToArray()); }
        }
        private string[] trimmerNames;

        /// <summary>
        /// Gets the trimmer collapsed names.
        /// </summary>
        /// <value>
        /// The trimmer collapsed names.
        /// </value>
        public string[] TrimmerCollapsedNames
        {
            get { return trimmerCollapsedNames ?? (trimmerCollapsedNames = TrimmerConfigurations.Select(tc => tc.CollapsedTrimmerName).ToArray()); }
        }
        private string[] trimmerCollapsedNames;

        /// <summary>
        /// Gets the trimmer full names.
        /// </summary>
        /// <value>
        /// The trimmer full names.
        /// </value>
        protected string[] TrimmerFullNames
        {
            get { return trimmerFullNames ?? (trimmerFullNames = TrimmerConfigurations.Select(tc => tc.FullTrimmerName).ToArray()); }
        }
        private string[] trimmerFullNames;

        /// <summary>
        /// Gets all trimmer names.
        /// </summary>
        /// <value>
        /// All trimmer names.
        /// </value>
        public string[] TrimmerAllNames
        {
            get { return trimmerAllNames ?? (trimmerAllNames = TrimmerNames.Concat(TrimmerCollapsedNames).Concat(TrimmerFullNames).ToArray()); }
        }
        private string[] trimmerAllNames;

        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <value>
        /// The items.
        /// </value>
        public UICollection<CellViewModel> Items { get; } = new UICollection<CellViewModel>();
        /// <summary>
        /// Gets the column headers.
        /// </summary>
        /// <value>
        /// The column headers.
        /// </value>
        public UICollection<HeaderViewModel> ColumnHeaders { get; } = new UICollection<HeaderViewModel>();

        /// <summary>
        /// Initializes a new instance of the <see cref="TrimmerBasedGridData"/> class.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <param name="selectionSupport">The selection support.</param>
        protected TrimmerBasedGridData(StrictSide side, Lazy<ISelectionSupport> selectionSupport)
        {
            this.selectionSupport = selectionSupport;
            Side = side;
        }

        /// <summary>
        /// Gets the availability of the grid.
        /// </summary>
        /// <returns><c>true</c> if an instrument is present on the side; otherwise, <c>false</c>.</returns>
        protected virtual bool GetAvailability()
        {
            return selectionSupport.Value.HasInstrument(Side);
        }

        /// <summary>
        /// Gets the enabled state of the grid.
        /// </summary>
        /// <returns><c>true</c> if any header or item is enabled; otherwise, <c>false</c>.</returns>
        protected virtual bool GetEnabledState()
        {
            return (RowHeaders != null && RowHeaders.Any(c => c.IsEnabled))
                || (ColumnHeaders != null && ColumnHeaders.Any(c => c.IsEnabled))
                || (Items != null && Items.Any(c => c.IsEnabled));
        }

        /// <summary>
        /// Refreshes the enabled state.
        /// </summary>
        protected void RefreshEnabledState()
        {
            IsEnabled = GetEnabledState();
        }

        /// <summary>
        /// Invalidates the cache.
        /// </summary>
        public void InvalidateCache()
        {
            // Trimmers and TrimmersCollapsed are kept, because Initialize needs them as the
            // previous state for its size comparison.
            trimmerNames = null;
            trimmerAllNames = null;
            trimmerCollapsedNames = null;
            trimmerFullNames = null;
            prescribedTrimmers = null;
            prescribedTrimmersCollapsed = null;
            fullTrimmers = null;
            enabledFrequencies = null;
            enabledFrequenciesCollapsed = null;
        }

        /// <summary>
        /// Initializes the specified matrix trimmers and prescribed matrix trimmers.
        /// </summary>
        /// <param name="matrixTrimmers">The matrix trimmers.</param>
        /// <param name="prescribedMatrixTrimmers">The prescribed matrix trimmers.</param>
        public void Initialize(MatrixTrimmer[] matrixTrimmers, MatrixTrimmer[] prescribedMatrixTrimmers)
        {
            var sizeChanged = false;
            var anyTrimmerEnabled = false;
            var trimmerNames = new List<string>();

            // Both the expanded and collapsed arrays are captured before being nulled, so the size
            // comparison below sees the old trimmers while the getters lazily allocate fresh
            // arrays for the new ones. Trimmers not reported in this call stay null in the new
            // arrays and count as a size change when they reappear.
            var oldTrimmers = Trimmers;
            // Trimmers and TrimmersCollapsed are reset here but are not cleared in
            // InvalidateCache. Initialize is therefore the only place where they are rebuilt from
            // scratch.
            trimmers = null;
            var oldTrimmersCollapsed = TrimmersCollapsed;
            trimmersCollapsed = null;
            foreach (var matrixTrimmer in matrixTrimmers)
            {
                var trimmerName = TrimmerPath.GetPart(matrixTrimmer.Path, TrimmerPathKey.TrimmerName);
                // This finds the prescribed trimmer by exact path equality. When no prescribed
                // trimmer has the same path, null is stored, and InitializeItems and
                // UpdateViewModels then show the uncoerced value.
                var prescribedMatrixTrimmer = prescribedMatrixTrimmers.FirstOrDefault(trimmer => trimmer.Path == matrixTrimmer.Path);

                // Trimmers for the other ear are ignored for placement. They still count toward
                // anyTrimmerEnabled below, because that line sits outside this check.
                if (TrimmerPath.GetPart(matrixTrimmer.Path, TrimmerPathKey.Side) == Side.ToString())
                {
                    trimmerNames.Add(trimmerName);
                    // A single path name can match an expanded, a collapsed and a full slot at the
                    // same time, so all three checks run independently rather than as else
                    // branches.
                    for (var i = 0; i < TrimmerNames.Length; i++)
                    {
                        if (trimmerName == TrimmerNames[i])
                        {
                            // The |= accumulates across all trimmers, so one changed size is
                            // enough to force a full rebuild. A null old or new entry also counts
                            // as changed.
                            sizeChanged |= IsTrimmerSizeChanged(oldTrimmers[i], matrixTrimmer);
                            Trimmers[i] = matrixTrimmer;
                            PrescribedTrimmers[i] = prescribedMatrixTrimmer;
                        }

                        if (trimmerName == TrimmerCollapsedNames[i])
                        {
                            sizeChanged |= IsTrimmerSizeChanged(oldTrimmersCollapsed[i], matrixTrimmer);
                            TrimmersCollapsed[i] = matrixTrimmer;
                            PrescribedTrimmersCollapsed[i] = prescribedMatrixTrimmer;
                        }

                        if (trimmerName == TrimmerFullNames[i])
                        {
                            FullTrimmers[i] = matrixTrimmer;
                        }
                    }
                }

                // A read-only trimmer does not enable the grid. Any writable trimmer, from either
                // side, turns the header on.
                anyTrimmerEnabled |= !matrixTrimmer.IsReadOnly;
            }

            //no trimmers are there. no need to render, but if there is collapsing trimmer show them instead.
            if (Trimmers.Count(t => t != null) == 0 && TrimmersCollapsed.Count(t => t != null) == 0)
            {
                IsAvailable = false;
                RefreshEnabledState();
                return;
            }
            // Enabled-frequency arrays are rebuilt on every Initialize, not only on a size change.
            // This is because a derived class may base them on current trimmer values.
            InitializeEnabledFrequencies();

            // Headers and items are rebuilt only when the grid shape changed. Otherwise the
            // existing cell view models are updated in place, which keeps the UI collections and
            // the selection intact.
            if (sizeChanged)
            {
                InitializeMatrixHeader(anyTrimmerEnabled);
                InitializeCrossFrequencies();
                InitializeRowHeaders();
                InitializeColumnHeaders();
                InitializeItems();
            }
            else
            {
                // This passes only the names seen for this side, so Update touches just the
                // trimmers that arrived in this call.
                Update(trimmerNames);
            }

            // The enabled state must be computed after the headers and items are rebuilt or
            // updated, since GetEnabledState reads them.
            RefreshEnabledState();
            IsAvailable = GetAvailability();
        }

        /// <summary>
        /// Initializes the enabled frequencies.
        /// </summary>
        private void InitializeEnabledFrequencies()
        {
            // An index without an expanded or a collapsed trimmer gets no enabled flags of that
            // kind.
            for (var i = 0; i < TrimmerNames.Length; i++)
            {
                InitializeEnabledFrequencies(i);
                InitializeEnabledFrequenciesCollapsed(i);
            }
        }

        /// <summary>
        /// Finds the corresponding items.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>Corresponding items.</returns>
        public IList FindCorrespondingItems(IList<CellViewModel> input)
        {
            if (input == null)
            {
                return null;
            }

            // Selected cells are matched by the GroupId, RowId and ColumnId triple rather than by
            // reference. This lets selections made before a rebuild map onto the current view
            // models.
            var flattenItems = Items.SelectMany(item => item.Subitems);
            // A cell with subitems is a collapsed band cell and is looked up at the top level. Any
            // other cell is looked up among the subitems.
            var topLevelSelectedItems = input.Where(item => item.Subitems != null && item.Subitems.Count > 0);
            var secondLevelSelectedItems = input.Where(item => item.Subitems == null || item.Subitems.Count == 0);
            var output = Items.Where(item => topLevelSelectedItems.Any(selectedItem => item.GroupId == selectedItem.GroupId && item.RowId == selectedItem.RowId && item.ColumnId == selectedItem.ColumnId)).ToList();
            output.AddRange(flattenItems.Where(item => secondLevelSelectedItems.Any(selectedItem => item.GroupId == selectedItem.GroupId && item.RowId == selectedItem.RowId && item.ColumnId == selectedItem.ColumnId)).ToList());
            return output;
        }

        /// <summary>
        /// Gets the selected frequency range.
        /// </summary>
        /// <param name="selectedItems">The selected items.</param>
        /// <returns>Frequency range.</returns>
        public virtual PhoenixRange GetSelectedFrequencyRange(IList<CellViewModel> selectedItems)
        {
            if (selectedItems.IsNullOrEmpty())
            {
                return null;
            }

            // Each list is sorted by column so that its first and last entries give the lowest and
            // highest selected band.
            var sortedCollapsedViewModels = selectedItems.Where(item => item.Subitems != null && item.Subitems.Count > 0).OrderBy(item => item.ColumnId).ToList();
            var sortedViewModels = selectedItems.Where(item => item.Subitems == null || item.Subitems.Count == 0).OrderBy(item => item.ColumnId).ToList();

            var trimmer = Trimmers.FirstOrDefault(t => t != null);
            var trimmerCollapsed = TrimmersCollapsed.FirstOrDefault(t => t != null);

            // The range needs both kinds of trimmer to be present, even if only one kind of cell
            // is selected.
            if (trimmer == null || trimmerCollapsed == null)
            {
                return null;
            }

            // RowIndex does not override equality, so Distinct keeps every instance. Duplicate
            // levels are removed later in GetZLevels.
            var rowIndexes = sortedViewModels.Select(c => new RowIndex { Index = c.RowId, TrimmerIndex = c.GroupId }).Distinct();
            var collapsedRowIndexes = sortedCollapsedViewModels.Select(c => new RowIndex { Index = c.RowId, TrimmerIndex = c.GroupId }).Distinct();

            return GetSelectedFrequencyRange(sortedCollapsedViewModels, sortedViewModels, trimmerCollapsed, trimmer, rowIndexes, collapsedRowIndexes);
        }

        /// <summary>
        /// Gets the selected frequency range.
        /// </summary>
        /// <param name="sortedCollapsedViewModels">The sorted collapsed view models.</param>
        /// <param name="sortedViewModels">The sorted view models.</param>
        /// <param name="trimmerCollapsed">The trimmer collapsed.</param>
        /// <param name="trimmer">The trimmer.</param>
        /// <param name="rowIndexes">The row indexes.</param>
        /// <param name="collapsedRowIndexes">The collapsed row indexes.</param>
        /// <returns>Frequency range.</returns>
        private PhoenixRange GetSelectedFrequencyRange(List<CellViewModel> sortedCollapsedViewModels, List<CellViewModel> sortedViewModels, MatrixTrimmer trimmerCollapsed, MatrixTrimmer trimmer, IEnumerable<RowIndex> rowIndexes, IEnumerable<RowIndex> collapsedRowIndexes)
        {
            if (sortedCollapsedViewModels.Count > 0 && sortedViewModels.Count > 0)
            {
                return new PhoenixRange
                {
                    From = Math.Min(trimmerCollapsed.Grid.BandFrequencies[sortedCollapsedViewModels[0].ColumnId], trimmer.Grid.BandFrequencies[sortedViewModels[0].ColumnId]),
                    To = Math.Max(trimmerCollapsed.Grid.BandFrequencies[sortedCollapsedViewModels[sortedCollapsedViewModels.Count - 1].ColumnId + 1], trimmer.Grid.BandFrequencies[sortedViewModels[sortedViewModels.Count - 1].ColumnId + 1]),
                    ZLevels = GetZLevels(rowIndexes, collapsedRowIndexes)
                };
            }

            if (sortedCollapsedViewModels.Count > 0)
            {
                return new PhoenixRange
                {
                    From = trimmerCollapsed.Grid.BandFrequencies[sortedCollapsedViewModels[0].ColumnId],
                    To = trimmerCollapsed.Grid.BandFrequencies[sortedCollapsedViewModels[sortedCollapsedViewModels.Count - 1].ColumnId + 1],
                    ZLevels = GetZLevels(null, collapsedRowIndexes)
                };
            }

            if (sortedViewModels.Count > 0)
            {
                return new PhoenixRange
                {
                    From = trimmer.Grid.BandFrequencies[sortedViewModels[0].ColumnId],
                    To = trimmer.Grid.BandFrequencies[sortedViewModels[sortedViewModels.Count - 1].ColumnId + 1],
                    ZLevels = GetZLevels(rowIndexes, null)
                };
            }

            return null;
        }

        /// <summary>
        /// Creates the trimmer deltas.
        /// </summary>
        /// <param name="selectedItems">The selected items.</param>
        /// <param name="step">The step.</param>
        /// <returns>Matrix deltas.</returns>
        public IEnumerable<MatrixTrimmerDelta> CreateTrimmerDeltas(IList<CellViewModel> selectedItems, int step)
        {
            var trimmerDeltas = new List<MatrixTrimmerDelta>();
            for (var trimmerIndex = 0; trimmerIndex < TrimmerConfigurations.Length; trimmerIndex++)
            {
                var trimmer = Trimmers[trimmerIndex];
                var trimmerCollapsed = TrimmersCollapsed[trimmerIndex];

                // A RowId below zero marks a cell that is not a level row, so it never produces a
                // delta.
                var collapsedViewModels = selectedItems.Where(item => item.GroupId == trimmerIndex && item.RowId >= 0 && item.Subitems != null && item.Subitems.Count > 0).ToList();
                if (collapsedViewModels.Count > 0)
                {
                    // Collapsed cells produce a delta against the collapsed trimmer's path and
                    // grid, separate from the expanded delta for the same index. One selection can
                    // therefore yield two deltas per trimmer.
                    trimmerDeltas.Add(CreateTrimmerDelta(trimmerIndex, trimmerCollapsed.Path, step, collapsedViewModels, trimmerCollapsed.Grid));
                }

                var viewModels = selectedItems.Where(item => item.GroupId == trimmerIndex && item.RowId >= 0 && (item.Subitems == null || item.Subitems.Count == 0)).ToList();
                if (viewModels.Count > 0)
                {
                    trimmerDeltas.Add(CreateTrimmerDelta(trimmerIndex, trimmer.Path, step, viewModels, trimmer.Grid));
                }
            }

            return trimmerDeltas;
        }

        /// <summary>
        /// Updates the specified trimmers.
        /// </summary>
        /// <param name="matrixTrimmers">Trimmers.</param>
        public void Update(MatrixTrimmer[] matrixTrimmers)
        {
            // An empty update returns at once and leaves the enabled state untouched.
            if (matrixTrimmers.Length == 0)
            {
                return;
            }

            var changedTrimmerNames = new List<string>();
            foreach (var matrixTrimmer in matrixTrimmers)
            {
                var trimmerName = TrimmerPath.GetPart(matrixTrimmer.Path, TrimmerPathKey.TrimmerName);

                if (TrimmerPath.GetPart(matrixTrimmer.Path, TrimmerPathKey.Side) == Side.ToString())
                {
                    changedTrimmerNames.Add(trimmerName);
                    for (var i = 0; i < TrimmerNames.Length; i++)
                    {
                        if (trimmerName == TrimmerNames[i])
                        {
                            // Unlike Initialize, this does not compare sizes, so the replacing
                            // trimmer must have the same shape as the cells that already exist.
                            Trimmers[i] = matrixTrimmer;
                        }

                        if (trimmerName == TrimmerCollapsedNames[i])
                        {
                            TrimmersCollapsed[i] = matrixTrimmer;
                        }

                        if (trimmerName == TrimmerFullNames[i])
                        {
                            FullTrimmers[i] = matrixTrimmer;
                        }
                    }
                }
            }

            Update(changedTrimmerNames);
        }

        /// <summary>
        /// Updates the specified changed trimmer names.
        /// </summary>
        /// <param name="changedTrimmerNames">Names.</param>
        private void Update(IList<string> changedTrimmerNames)
        {
            var changedViewModels = false;
            var anyTrimmerEnabled = false;

            for (var i = 0; i < TrimmerConfigurations.Length; i++)
            {
                // The collapsed trimmer's cells are the top-level items. The expanded trimmer's
                // cells are the subitems of those items.
                if (changedTrimmerNames.Contains(TrimmerCollapsedNames[i]))
                {
                    UpdateViewModels(i, TrimmersCollapsed[i], PrescribedTrimmersCollapsed[i], FullTrimmers[i], EnabledFrequenciesCollapsed[i], Items);

                    anyTrimmerEnabled |= !TrimmersCollapsed[i].IsReadOnly;
                    changedViewModels = true;
                }

                if (changedTrimmerNames.Contains(TrimmerNames[i]))
                {
                    UpdateViewModels(i, Trimmers[i], PrescribedTrimmers[i], FullTrimmers[i], EnabledFrequencies[i], Items.SelectMany(item => item.Subitems));

                    anyTrimmerEnabled |= !Trimmers[i].IsReadOnly;
                    changedViewModels = true;
                }
            }

            if (changedViewModels)
            {
                SetRowHeadersEnabledState(RowHeaders, anyTrimmerEnabled);
                SetColumnHeadersEnabledState(ColumnHeaders, anyTrimmerEnabled);

                // This assumes Initialize has already built MatrixHeader. Calling it earlier
                // throws on a null header.
                MatrixHeader.IsEnabled = anyTrimmerEnabled;

                RefreshEnabledState();
            }
        }

        /// <summary>
        /// Sets the EnabledState property on the TrimmerMatrix row headers
        /// </summary>
        /// <param name="rowHeaders">The row header objects of the TrimmerMatrix</param>
        /// <param name="anyTrimmerEnabled">True if any trimmer is enabled and values can be changed</param>
        private void SetRowHeadersEnabledState(UICollection<HeaderViewModel> rowHeaders, bool anyTrimmerEnabled)
        {
            var originalRowHeaders = GetRowHeaders();

            // This pairs headers by position with a freshly built list, so both lists must be
            // produced from the same trimmers in the same order.
            for (var i = 0; i < rowHeaders.Count; i++)
            {
                rowHeaders[i].IsEnabled = anyTrimmerEnabled && originalRowHeaders[i].IsEnabled;
            }
        }

        /// <summary>
        /// Determines whether [is collapsed column enabled] [the specified index].
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>
        ///   <c>true</c> if [is collapsed column enabled] [the specified index]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsCollapsedColumnEnabled(int index)
        {
            var enabledCollapsedFrequencies = EnabledFrequenciesCollapsed.FirstOrDefault(t => t != null);
            // Only the first non-null trimmer's flags are consulted, so all trimmers are taken to
            // share one column layout.
            return enabledCollapsedFrequencies != null && enabledCollapsedFrequencies[index];
        }
        
        /// <summary>
        /// Determines whether [is column enabled] [the specified index].
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>
        ///   <c>true</c> if [is column enabled] [the specified index]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsColumnEnabled(int index)
        {
            var enabledFrequencies = EnabledFrequencies.FirstOrDefault(t => t != null);
            return enabledFrequencies != null && enabledFrequencies[index];
        }
        
        /// <summary>
        /// Sets the EnabledState property on the TrimmerMatrix column headers
        /// </summary>
        /// <param name="headers">The column header objects of the TrimmerMatrix</param>
        /// <param name="isEnabled">True if both trimmer are enabled and the grid is usable</param>
        private void SetColumnHeadersEnabledState(UICollection<HeaderViewModel> headers, bool isEnabled)
        {
            // First throws if no collapsed flags exist. It is reached only after a successful
            // Initialize.
            var gridEnabled = EnabledFrequenciesCollapsed.First(t => t != null);
            foreach (var header in headers)
            {
                header.IsEnabled = isEnabled && gridEnabled[header.ColumnId];
                SetColumnSubHeadersEnabledState(header.SubHeaders, isEnabled);
            }
        }

        /// <summary>
        /// Sets the column sub headers enabled state.
        /// </summary>
        /// <param name="headers">The headers.</param>
        /// <param name="isEnabled">if set to <c>true</c> [is enabled].</param>
        private void SetColumnSubHeadersEnabledState(UICollection<HeaderViewModel> headers, bool isEnabled)
        {
            var gridEnabled = EnabledFrequencies.First(t => t != null);
            foreach (var header in headers)
            {
                header.IsEnabled = isEnabled && gridEnabled[header.ColumnId];
            }
        }

        /// <summary>
        /// Initializes the matrix header.
        /// </summary>
        /// <param name="anyTrimmerEnabled">if set to <c>true</c> [any trimmer enabled].</param>
        protected void InitializeMatrixHeader(bool anyTrimmerEnabled)
        {
            MatrixHeader = new HeaderViewModel { Value = MatrixHeaderValue, IsEnabled = anyTrimmerEnabled, IsExpandable = IsExpandable };
        }

        /// <summary>
        /// Gets the matrix header value.
        /// </summary>
        /// <value>
        /// The matrix header value.
        /// </value>
        protected virtual object MatrixHeaderValue { get; }

        /// <summary>
        /// Initializes the column headers.
        /// </summary>
        protected virtual void InitializeColumnHeaders()
        {
            var trimmer = Trimmers.First(t => t != null);
            var trimmerCollapsed = TrimmersCollapsed.First(t => t != null);
            var enabledFrequencies = EnabledFrequencies.First(t => t != null);
            var enabledFrequenciesCollapsed = EnabledFrequenciesCollapsed.First(t => t != null);
            NumberOfBands = trimmer.Grid.Frequencies.Length;
            FittingBandContext = trimmer.Grid.FittingBandContext;

            var columnHeadersCollection = new List<HeaderViewModel>();

            var headers = new List<HeaderViewModel>();
            for (var i = 0; i < trimmer.Grid.Frequencies.Length; i++)
            {
                var columnHeader = new HeaderViewModel
                {
                    ColumnId = i,
                    Value = (int)trimmer.Grid.Frequencies[i],
                    IsEnabled = !trimmerCollapsed.IsReadOnly && enabledFrequencies[i],
                };

                headers.Add(columnHeader);
            }

            var collapsedColumnHeaders = GetCollapsedColumnHeaders(trimmerCollapsed.Grid.Frequencies.Length, trimmerCollapsed.Grid.FittingBandContext);
            for (var i = 0; i < trimmerCollapsed.Grid.Frequencies.Length; i++)
            {
                var index = i;
                columnHeadersCollection.Add(
                    new HeaderViewModel
                    {
                        ColumnId = i,
                        Value = collapsedColumnHeaders?[i] ?? headers[i].Value,
                        IsExpandable = IsExpandable,
                        SubHeaders = new UICollection<HeaderViewModel>(headers.Where(subHeader => (int)subHeader.Value >= trimmerCollapsed.Grid.BandFrequencies[index] && (int)subHeader.Value < trimmerCollapsed.Grid.BandFrequencies[index + 1])),
                        IsEnabled = !trimmer.IsReadOnly && enabledFrequenciesCollapsed[i]
                    });
            }

            ColumnHeaders.Reset(columnHeadersCollection);
        }

        /// <summary>
        /// Gets the is expandable.
        /// </summary>
        /// <value>
        /// The is expandable.
        /// </value>
        protected virtual bool IsExpandable => true;

        /// <summary>
        /// Initializes the row headers.
        /// </summary>
        protected void InitializeRowHeaders()
        {
            RowHeaders = GetRowHeaders();
        }

        /// <summary>
        /// Gets the row headers.
        /// </summary>
        /// <returns>Header view models.</returns>
        protected virtual UICollection<HeaderViewModel> GetRowHeaders()
        {
            var rowHeaders = new UICollection<HeaderViewModel>();
            for (var i = 0; i < TrimmerConfigurations.Length; i++)
            {
                if (Trimmers[i] == null)
                {
                    continue;
                }

                foreach (var name in GetRowHeadersNames(i, Trimmers[i].Grid.Levels))
                {
                    rowHeaders.Add(new HeaderViewModel
                    {
                        Value = name,
                        IsEnabled = !Trimmers[i].IsReadOnly || !TrimmersCollapsed[i].IsReadOnly,
                        CanBeHidden = TrimmerConfigurations[i].CanBeHidden,
                        IsReadOnly = Trimmers[i].IsReadOnly && TrimmersCollapsed[i].IsReadOnly
                    });
                }
            }

            return rowHeaders;
        }

        /// <summary>
        /// Initializes the cross frequencies.
        /// </summary>
        protected virtual void InitializeCrossFrequencies()
        {
            var crossoverFrequencies = new UICollection<int>();
            var trimmerCollapsed = TrimmersCollapsed.FirstOrDefault(t => t != null);

            if (trimmerCollapsed != null)
            {
                // The loop starts at 1 and stops before the last edge, so only inner edges are
                // listed. For example, 3 bands with edges 0, 1000, 4000, 8000 give the crossovers
                // 1000 and 4000.
                for (var i = 1; i < trimmerCollapsed.Grid.Frequencies.Length; i++)
                {
                    crossoverFrequencies.Add((int)trimmerCollapsed.Grid.BandFrequencies[i]);
                }
            }

            CrossoverFrequencies = crossoverFrequencies;
        }

        /// <summary>
        /// Initializes the items.
        /// </summary>
        protected virtual void InitializeItems()
        {
            // Rows are keyed by their UI row index. The sorted dictionary orders the final items
            // by row, whatever order the trimmers and levels were visited in.
            var itemsByRowId = new SortedDictionary<int, List<CellViewModel>>();

            for (var trimmerIndex = 0; trimmerIndex < TrimmerConfigurations.Length; trimmerIndex++)
            {
                var trimmer = Trimmers[trimmerIndex];
                var trimmerCollapsed = TrimmersCollapsed[trimmerIndex];
                var prescribedTrimmer = PrescribedTrimmers[trimmerIndex];
                var prescribedTrimmerCollapsed = PrescribedTrimmersCollapsed[trimmerIndex];
                var fullTrimmer = FullTrimmers[trimmerIndex];
                var enabledFrequenciesForItem = EnabledFrequencies[trimmerIndex];
                var enabledFrequenciesForCollapsedItem = EnabledFrequenciesCollapsed[trimmerIndex];
                var valueCoercer = TrimmerConfigurations[trimmerIndex].ValueCoercer;
                var fullTrimmerName = TrimmerFullNames[trimmerIndex];
                if (trimmerCollapsed != null && trimmer != null)
                {
                    foreach (var levelIndex in GetOrderedLevelIndexes(trimmerIndex, trimmerCollapsed.Grid.Levels))
                    {
                        var uiRowIndex = GetUiRowIndex(trimmerIndex, levelIndex, trimmerCollapsed.Grid.Levels);

                        // If two trimmers map a level onto the same UI row, the later trimmer
                        // replaces the earlier one's row.
                        itemsByRowId[uiRowIndex] = new List<CellViewModel>();
                        // These expanded cells are never added to Items directly. They only appear
                        // as subitems of the collapsed cells built below.
                        var itemsRow = new List<CellViewModel>();

                        //add T_ODS items
                        for (var columnId = 0; columnId < trimmer.Grid.Frequencies.Length; columnId++)
                        {
                            itemsRow.Add(new CellViewModel
                            {
                                GroupId = trimmerIndex,
                                RowId = uiRowIndex,
                                ColumnId = columnId,

                                IsColumnEnabled = enabledFrequenciesForItem[columnId],
                                Value = CoerceCellValue(prescribedTrimmer?.Value != null ? valueCoercer(trimmer.Value[levelIndex][columnId], prescribedTrimmer.Value[levelIndex][columnId]) : (object)trimmer.Value[levelIndex][columnId], enabledFrequenciesForItem[columnId], fullTrimmerName),
                                IsEnabled = !trimmer.IsReadOnly && enabledFrequenciesForItem[columnId],
                                IsPreferred = prescribedTrimmer?.Value != null && (int)trimmer.Value[levelIndex][columnId] == (int)prescribedTrimmer.Value[levelIndex][columnId],
                                ValueState = GetValueState(trimmer, fullTrimmer, levelIndex, columnId)
                            });
                        }

                        //add T_BDS items - with collapsing subitems (T_ODS)
                        for (var columnId = 0; columnId < trimmerCollapsed.Grid.Frequencies.Length; columnId++)
                        {
                            var index = columnId;
                            itemsByRowId[uiRowIndex].Add(new CellViewModel
                            {
                                GroupId =  trimmerIndex,
                                RowId = uiRowIndex,
                                ColumnId = columnId,

                                IsColumnEnabled = enabledFrequenciesForCollapsedItem[columnId],
                                Value = CoerceCellValue(prescribedTrimmerCollapsed?.Value != null ? valueCoercer(trimmerCollapsed.Value[levelIndex][columnId], prescribedTrimmerCollapsed.Value[levelIndex][columnId]) : (object)trimmerCollapsed.Value[levelIndex][columnId], enabledFrequenciesForCollapsedItem[columnId], fullTrimmerName),
                                IsEnabled = !trimmerCollapsed.IsReadOnly && enabledFrequenciesForCollapsedItem[columnId],
                                IsPreferred = prescribedTrimmerCollapsed?.Value != null && (int)trimmerCollapsed.Value[levelIndex][columnId] == (int)prescribedTrimmerCollapsed.Value[levelIndex][columnId],
                                ValueState = GetValueState(trimmerCollapsed, fullTrimmer, levelIndex, columnId),
                                Subitems = new UICollection<CellViewModel>(itemsRow.Where(subItem => trimmer.Grid.Frequencies[subItem.ColumnId] >= trimmerCollapsed.Grid.BandFrequencies[index] && trimmer.Grid.Frequencies[subItem.ColumnId] < trimmerCollapsed.Grid.BandFrequencies[index + 1]))
                            });
                        }
                    }
                }
            }

            Items.Reset(itemsByRowId.Values.SelectMany(itemRow => itemRow));
        }

        /// <summary>
        /// Initializes the enabled frequencies.
        /// </summary>
        /// <param name="trimmerIndex">Index of the trimmer.</param>
        private void InitializeEnabledFrequencies(int trimmerIndex)
        {
            // The array is sized from this trimmer's own frequency count. Indexes in
            // EnabledFrequencies therefore match the expanded columns one to one.
            EnabledFrequencies[trimmerIndex] = Trimmers[trimmerIndex] == null ? null : new bool[Trimmers[trimmerIndex].Grid.Frequencies.Length];
            UpdateEnabledFrequencies(trimmerIndex);
        }

        /// <summary>
        /// Initializes the enabled frequencies collapsed.
        /// </summary>
        /// <param name="trimmerIndex">Index of the trimmer.</param>
        private void InitializeEnabledFrequenciesCollapsed(int trimmerIndex)
        {
            // Collapsed enabled flags have one entry per collapsed band, which matches the
            // collapsed column ids.
            EnabledFrequenciesCollapsed[trimmerIndex] = TrimmersCollapsed[trimmerIndex] == null ? null : new bool[TrimmersCollapsed[trimmerIndex].Grid.Frequencies.Length];
            UpdateEnabledFrequenciesCollapsed(trimmerIndex);
        }

        /// <summary>
        /// Updates the enabled frequencies.
        /// </summary>
        /// <param name="trimmerIndex">Index of the trimmer.</param>
        protected virtual void UpdateEnabledFrequencies(int trimmerIndex)
        {
            if (Trimmers[trimmerIndex] == null)
            {
                return;
            }

            for (var i = 0; i < Trimmers[trimmerIndex].Grid.Frequencies.Length; i++)
            {
                EnabledFrequencies[trimmerIndex][i] = true;
            }
        }
        
        /// <summary>
        /// Updates the enabled frequencies collapsed.
        /// </summary>
        /// <param name="trimmerIndex">Index of the trimmer.</param>
        protected virtual void UpdateEnabledFrequenciesCollapsed(int trimmerIndex)
        {
            if (TrimmersCollapsed[trimmerIndex] == null || TrimmersCollapsed[trimmerIndex]?.Grid == null)
            {
                return;
            }

            // The band count comes from Frequencies, but the loop below reads BandFrequencies[i +
            // 1]. So BandFrequencies must hold Frequencies.Length + 1 edges, for example 4 bands
            // need 5 edges.
            var numberOfBands = TrimmersCollapsed[trimmerIndex].Grid.Frequencies.Length;

            // If only one frequency, band data is invisible, and should not be checked. Without an
            // expanded trimmer there are no expanded flags to check either.
            if (TrimmersCollapsed[trimmerIndex]?.Grid?.BandFrequencies == null || Trimmers[trimmerIndex] == null)
            {
                for (var i = 0; i < numberOfBands; i++)
                {
                    EnabledFrequenciesCollapsed[trimmerIndex][i] = true;
                }

                return;
            }

            // The loop walks the expanded flags in order, consuming one contiguous run per band.
            // This relies on the expanded frequencies being sorted ascending. For example, with
            // edges 0, 1000, 4000 and expanded frequencies 500, 750, 2000, 3000, band 0 takes
            // flags 0 and 1, and band 1 takes flags 2 and 3.
            var skip = 0;
            for (var i = 0; i < numberOfBands; i++)
            {
                var index = i;
                // The expanded frequency count per band uses the same half-open interval as the
                // column headers and subitems.
                var numberOfFrequencies = Trimmers[trimmerIndex].Grid.Frequencies.Count(f => f >= TrimmersCollapsed[trimmerIndex].Grid.BandFrequencies[index] && f < TrimmersCollapsed[trimmerIndex].Grid.BandFrequencies[index + 1]);
                // A band is enabled only if all of its expanded frequencies are enabled. A band
                // holding no expanded frequency gives an empty sequence, and All on it returns
                // true.
                var newValue = EnabledFrequencies[trimmerIndex].Skip(skip).Take(numberOfFrequencies).All(f => f);
                skip += numberOfFrequencies;

                EnabledFrequenciesCollapsed[trimmerIndex][i] = newValue;
            }
        }

        private object CoerceCellValue(object originalValue, bool isEnabledFrequency, string trimmerName)
        {
            if (isEnabledFrequency)
            {
                if (originalValue is double)
                {
                    var value = (double)originalValue;
                    return GainTrimmerHelper.ToDisplayValue(value, trimmerName);
                }

                return originalValue;
            }

            // A disabled frequency never shows its value. It shows the placeholder text instead.
            if (DisabledCellResourceKey != null)
            {
                return DisabledCellResourceKey.GetString();
            }

            return "??";
        }
        
        /// <summary>
        /// Gets the disabled cell resource key.
        /// </summary>
        /// <value>
        /// The disabled cell resource key.
        /// </value>
        protected virtual string DisabledCellResourceKey => null;

        /// <summary>
        /// Updates the view models.
        /// </summary>
        /// <param name="trimmerIndex">Index of the trimmer.</param>
        /// <param name="trimmer">The trimmer.</param>
        /// <param name="prescribedTrimmer">The prescribed trimmer.</param>
        /// <param name="fullTrimmer">The full trimmer.</param>
        /// <param name="enabledFrequenciesForItem">The enabled frequencies for item.</param>
        /// <param name="viewModels">The view models.</param>
        protected virtual void UpdateViewModels(int trimmerIndex, MatrixTrimmer trimmer, MatrixTrimmer prescribedTrimmer, MatrixTrimmer fullTrimmer, bool[] enabledFrequenciesForItem, IEnumerable<CellViewModel> viewModels)
        {
            var valueCoercer = TrimmerConfigurations[trimmerIndex].ValueCoercer;
            var fullTrimmerName = TrimmerFullNames[trimmerIndex];
            foreach (var viewModel in viewModels)
            {
                if (viewModel.GroupId == trimmerIndex)
                {
                    var levelIndex = GetLevelIndex(trimmerIndex, viewModel.RowId, trimmer.Grid.Levels);
                    viewModel.Value = CoerceCellValue(prescribedTrimmer?.Value != null ? valueCoercer(trimmer.Value[levelIndex][viewModel.ColumnId], prescribedTrimmer.Value[levelIndex][viewModel.ColumnId]) : (object)trimmer.Value[levelIndex][viewModel.ColumnId], enabledFrequenciesForItem[viewModel.ColumnId], fullTrimmerName);
                    viewModel.IsEnabled = !trimmer.IsReadOnly && enabledFrequenciesForItem[viewModel.ColumnId];
                    viewModel.IsColumnEnabled = enabledFrequenciesForItem[viewModel.ColumnId];
                    viewModel.IsPreferred = prescribedTrimmer?.Value != null && (int)trimmer.Value[levelIndex][viewModel.ColumnId] == (int)prescribedTrimmer.Value[levelIndex][viewModel.ColumnId];
                    viewModel.ValueState = GetValueState(trimmer, fullTrimmer, levelIndex, viewModel.ColumnId);
                }
            }
        }

        /// <summary>
        /// Creates the trimmer delta.
        /// </summary>
        /// <param name="trimmerIndex">Index of the trimmer.</param>
        /// <param name="path">The path.</param>
        /// <param name="step">The step.</param>
        /// <param name="viewModels">The view models.</param>
        /// <param name="grid">The grid.</param>
        /// <returns>Matrix trimmer delta.</returns>
        private MatrixTrimmerDelta CreateTrimmerDelta(int trimmerIndex, string path, int step, IEnumerable<CellViewModel> viewModels, FrequencyLevelGrid grid)
        {
            // A grid without levels still gets one selection row, so there is a level index 0 for
            // GetLevelIndex to use.
            var levels = grid.Levels?.Length > 0 ? grid.Levels.Length : 1;
            var trimmerDelta = new MatrixTrimmerDelta { Path = path, StepNumber = step, Grid = grid, GridSelection = new bool[levels][] };
            for (var i = 0; i < levels; i++)
            {
                trimmerDelta.GridSelection[i] = new bool[grid.Frequencies.Length];
            }

            foreach (var viewModel in viewModels)
            {
                var levelIndex = GetLevelIndex(trimmerIndex, viewModel.RowId, grid.Levels);
                trimmerDelta.GridSelection[levelIndex][viewModel.ColumnId] = true;
            }

            return trimmerDelta;
        }

        /// <summary>
        /// Determines whether [is trimmer size changed] [the specified trimmer].
        /// </summary>
        /// <param name="trimmer">The trimmer.</param>
        /// <param name="matchingTrimmer">The matching trimmer.</param>
        /// <returns>True if trimmer has different size than matching trimmer.</returns>
        private static bool IsTrimmerSizeChanged(MatrixTrimmer trimmer, MatrixTrimmer matchingTrimmer)
        {
            // A missing trimmer on either side counts as changed, which forces the full rebuild in
            // Initialize.
            if (trimmer == null || matchingTrimmer == null)
            {
                return true;
            }

            return trimmer.Grid.Frequencies.Length != matchingTrimmer.Grid.Frequencies.Length ||
                   trimmer.Grid.Levels?.Length != matchingTrimmer.Grid.Levels?.Length;
        }

        /// <summary>
        /// Gets the z levels.
        /// </summary>
        /// <param name="rowIndexes">The row indexes.</param>
        /// <param name="collapsedRowIndexes">The collapsed row indexes.</param>
        /// <returns>Z levels.</returns>
        private double[] GetZLevels(IEnumerable<RowIndex> rowIndexes, IEnumerable<RowIndex> collapsedRowIndexes)
        {
            var zLevels = new List<double>();

            if (rowIndexes != null)
            {
                // This reads the fields directly instead of the lazy properties. A null field then
                // yields no levels instead of allocating an empty array.
                zLevels.AddRange(InputLevels(rowIndexes, trimmers));
            }

            if (collapsedRowIndexes != null)
            {
                zLevels.AddRange(InputLevels(collapsedRowIndexes, trimmersCollapsed));
            }

            // Distinct removes the duplicates that RowIndex equality let through, and also levels
            // shared by the expanded and collapsed rows.
            return zLevels.Distinct().ToArray();
        }

        /// <summary>
        /// Inputs the levels.
        /// </summary>
        /// <param name="rowIndexes">The row indexes.</param>
        /// <param name="selectedTrimmers">The selected trimmers.</param>
        /// <returns>Input levels.</returns>
        private IEnumerable<double> InputLevels(IEnumerable<RowIndex> rowIndexes, MatrixTrimmer[] selectedTrimmers)
        {
            if (selectedTrimmers == null)
            {
                return Enumerable.Empty<double>();
            }

            return rowIndexes.Select(c => ConvertRowIndexToInputLevel(selectedTrimmers[c.TrimmerIndex], c.TrimmerIndex, c.Index));
        }

        /// <summary>
        /// Converts the row index to input level.
        /// </summary>
        /// <param name="selectedTrimmer">The selected trimmer.</param>
        /// <param name="trimmerIndex">Index of the trimmer.</param>
        /// <param name="uiRowIndex">Index of the UI row.</param>
        /// <returns>Converted level.</returns>
        protected virtual double ConvertRowIndexToInputLevel(MatrixTrimmer selectedTrimmer, int trimmerIndex, int uiRowIndex)
        {
            return selectedTrimmer.Grid.Levels[GetLevelIndex(trimmerIndex, uiRowIndex, selectedTrimmer.Grid.Levels)];
        }

        /// <summary>
        /// GetValueState
        /// </summary>
        /// <param name="trimmer">The trimmer</param>
        /// <param name="fullTrimmer">The full trimmer containing the limits</param>
        /// <param name="levelIndex">The level index</param>
        /// <param name="frequencyIndex">The frequency index</param>
        protected static string GetValueState(MatrixTrimmer trimmer, MatrixTrimmer fullTrimmer, int levelIndex, int frequencyIndex)
        {
            // Without limits for this level there is nothing to compare against, so the cell is
            // shown as normal. This also covers a null full trimmer.
            if (fullTrimmer?.MaxLimit == null || fullTrimmer.MaxLimit.Length <= levelIndex || fullTrimmer.MinLimit == null || fullTrimmer.MinLimit.Length <= levelIndex)
            {
                return ValueStateNormal;
            }

            var fullFrequencies = fullTrimmer.Grid.Frequencies.ToList();

            // A null BandFrequencies means the trimmer is expanded with no bands, so every full
            // frequency is checked. Otherwise the band is inclusive at both edges, unlike the
            // half-open bands used elsewhere in this class. A full frequency sitting exactly on an
            // edge is therefore counted in both neighbouring bands.
            var fullFrequencyIndices = fullFrequencies.Where(freq => trimmer.Grid.BandFrequencies == null || (freq >= trimmer.Grid.BandFrequencies[frequencyIndex]
                                                                        && freq <= trimmer.Grid.BandFrequencies[frequencyIndex + 1])).Select(freq => fullFrequencies.IndexOf(freq)).ToList();

            // The checks run from most to least severe, so one cell gets only one state. If no
            // full frequency falls in the band, All is true and the cell reports Maximum.
            if (fullFrequencyIndices.All(index => fullTrimmer.Value[levelIndex][index] >= fullTrimmer.MaxLimit[levelIndex][index]))
            {
                return ValueStateMaximum;
            }

            // At least one full frequency is at or above its maximum, but not all of them.
            if (fullFrequencyIndices.Any(index => fullTrimmer.Value[levelIndex][index] >= fullTrimmer.MaxLimit[levelIndex][index]))
            {
                return ValueStatePartMaximum;
            }

            // Minimum is only considered once no frequency in the band is at its maximum.
            if (fullFrequencyIndices.All(index => fullTrimmer.Value[levelIndex][index] <= fullTrimmer.MinLimit[levelIndex][index]))
            {
                return ValueStateMinimum;
            }

            if (fullFrequencyIndices.Any(index => fullTrimmer.Value[levelIndex][index] <= fullTrimmer.MinLimit[levelIndex][index]))
            {
                return ValueStatePartMinimum;
            }

            return ValueStateNormal;
        }
    }
}
