/*
 * Supplies the rows, the mapping between rows and levels, and row visibility for one side's
 * fitting grid, on top of the trimmer-based grid base class. Each trimmer is classed by its
 * configured name as MPO, gain or compression ratio, and that class decides where its levels land
 * in the UI. With more than two trimmers the rows interleave: one MPO row, then each gain row
 * followed by a compression ratio row. GetUiRowIndex and GetLevelIndex map between that layout and
 * level indexes. The show and toggle methods flip IsHidden on existing row headers and store flags
 * that GetRowHeaders reads when it builds rows.
 */
using System;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.FittingGrids
{
	/// <summary>
	/// Exported as a non-singleton, so each import or factory call yields its own grid for the
	/// given side.
	/// </summary>
	[Export(typeof(FittingSideGrid), IsSingleton = false)]
	public sealed class FittingSideGrid : TrimmerBasedGridData
	{
        public override string Unit { get; } = "Gain";

        /// <summary>
        /// Row header value used to find compression ratio rows again after they are built.
        /// </summary>
        private const string CompressionRatioRowName = "CompressionRatio";

        /// <summary>
        /// Starts false, so compression ratio rows are built hidden until a show or toggle call
        /// sets it.
        /// </summary>
        private bool showCompressionRatio;

        /// <summary>
        /// Starts false, so the MPO row is built hidden until ShowMPO sets it.
        /// </summary>
        private bool showMPO;

        private readonly TrimmerBasedGridService gridService;

        [ImportingConstructor]
        public FittingSideGrid(StrictSide side,
                               TrimmerConfiguration[] trimmerConfigurations,
                               Lazy<ISelectionSupport> selectionSupport,
                               TrimmerBasedGridService.Factory trimmerBasedGridServiceFactory)
            : base(side, selectionSupport)
        {
            gridService = trimmerBasedGridServiceFactory(side);
            TrimmerConfigurations = trimmerConfigurations;
        }

        public override TrimmerConfiguration[] TrimmerConfigurations { get; set; }

        /// <summary>
        /// This grid supplies no collapsed column headers and returns null for any length or
        /// context.
        /// </summary>
        protected override string[] GetCollapsedColumnHeaders(int length, string fittingBandContext)
        {
            return null;
        }

        protected override UICollection<HeaderViewModel> GetRowHeaders()
        {
            // With two trimmers or fewer there is no separate gain and compression pair, so the base
            // row layout is used.
            if (Trimmers.Length <= 2)
            {
                return base.GetRowHeaders();
            }

            // rowId rises by one for every row added, so each RowId equals that row's position.
            var rowHeaders = new UICollection<HeaderViewModel>();
            int rowId = 0;

            // Names come from trimmer 1's levels: "MPO" first, then the gain level headers;
            // compression rows are inserted per gain name rather than read from trimmer 2's
            // levels.
            string[] trimmerHeaders = GetRowHeadersNames(1, Trimmers[1].Grid.Levels);
            foreach (string rowHeader in trimmerHeaders)
            {
                // The MPO row takes its enabled and hideable state from trimmer 1 and stays hidden
                // unless showMPO is set.
                if (rowHeader == "MPO")
                {
                    rowHeaders.Add(
                       new HeaderViewModel
                       {
                           Value = rowHeader,
                           IsEnabled = !Trimmers[1].IsReadOnly || !TrimmersCollapsed[1].IsReadOnly,
                           CanBeHidden = TrimmerConfigurations[1].CanBeHidden,
                           GroupId = 1,
                           IsHidden = !showMPO,
                           RowId = rowId++
                       });
                }
                else
                {
                    rowHeaders.Add(
                       new HeaderViewModel
                       {
                           Value = rowHeader,
                           IsEnabled = !Trimmers[1].IsReadOnly || !TrimmersCollapsed[1].IsReadOnly,
                           CanBeHidden = TrimmerConfigurations[1].CanBeHidden,
                           GroupId = 1,
                           RowId = rowId++
                       });

                    // For names [MPO, g1, g2, g3], the counts after each gain row are 2, 4 and 6,
                    // giving 2 < 4 and 3 < 4 (rows added) and 4 < 4 (no row). So the last gain row
                    // gets no compression row: MPO, g1, CR, g2, CR, g3.
                    if (((rowHeaders.Count + 2) / 2) < trimmerHeaders.Length)
                    {
                        // Compression rows take their enabled and hideable state from trimmer 2
                        // and are hidden unless showCompressionRatio is set.
                        rowHeaders.Add(
                           new HeaderViewModel
                           {
                               Value = CompressionRatioRowName,
                               IsEnabled = !Trimmers[2].IsReadOnly || !TrimmersCollapsed[2].IsReadOnly,
                               CanBeHidden = TrimmerConfigurations[2].CanBeHidden,
                               GroupId = 2,
                               IsHidden = !showCompressionRatio,
                               RowId = rowId++
                           });
                    }
                }
            }

            return rowHeaders;
        }

        protected override string[] GetRowHeadersNames(int trimmerIndex, double[] levels)
        {
            // MPO is always first, which is why the MPO trimmer maps to UI row 0.
            var names = new System.Collections.Generic.List<string> { "MPO" };
            names.AddRange(GainGridHelper.RowHeaders(levels));
            return names.ToArray();
        }

        protected override System.Collections.Generic.IEnumerable<int> GetOrderedLevelIndexes(int trimmerIndex, double[] levels)
        {
            if (IsMpoTrimmer(trimmerIndex))
            {
                // new int[1] holds a single 0, so the MPO trimmer has exactly one level, index 0.
                return new int[1];
            }
            return GainGridHelper.GetOrderedLevelIndexes(levels);
        }

        protected override int GetUiRowIndex(int trimmerIndex, int levelIndex, double[] levels)
        {
            if (IsMpoTrimmer(trimmerIndex))
            {
                return 0;
            }
            else if (IsGainTrimmer(trimmerIndex))
            {
                // Gain rows take the odd positions after the MPO row: helper row 0 gives 1, helper
                // row 1 gives 3.
                return 1 + (2 * GainGridHelper.GetUiRowIndex(levelIndex, levels));
            }
            else if (IsCompressionRatioTrimmer(trimmerIndex))
            {
                // Compression rows take the even positions right after their gain row: helper row
                // 0 gives 2, helper row 1 gives 4.
                return 2 + (2 * GainGridHelper.GetUiRowIndex(levelIndex, levels));
            }
            // Any trimmer name outside the three recognized sets is rejected here and in
            // GetLevelIndex.
            throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Unexpected trimmer name '{0}' in GetUiRowIndex!", TrimmerConfigurations[trimmerIndex].TrimmerName), nameof(trimmerIndex));
        }

        protected override double ConvertRowIndexToInputLevel(MatrixTrimmer selectedTrimmer, int trimmerIndex, int uiRowIndex)
        {
            // The MPO trimmer has a single level, so its input level is always 0 and the base
            // conversion is skipped.
            if (IsMpoTrimmer(trimmerIndex))
            {
                return 0;
            }

            return base.ConvertRowIndexToInputLevel(selectedTrimmer, trimmerIndex, uiRowIndex);
        }

        protected override int GetLevelIndex(int trimmerIndex, int uiRowIndex, double[] levels)
        {
            if (IsMpoTrimmer(trimmerIndex))
            {
                return 0;
            }
            else if (IsGainTrimmer(trimmerIndex))
            {
                // Reverses the odd-row layout: rows 1, 3 and 5 give 0, 1 and 2 before the helper
                // lookup.
                return GainGridHelper.GetGainLevelIndex(uiRowIndex / 2, levels);
            }
            else if (IsCompressionRatioTrimmer(trimmerIndex))
            {
                // Reverses the even-row layout: rows 2 and 4 give 0 and 1 before the helper
                // lookup.
                return GainGridHelper.GetGainLevelIndex((uiRowIndex - 1) / 2, levels);
            }
            throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Unexpected trimmer name '{0}' in GetLevelIndex!", TrimmerConfigurations[trimmerIndex].TrimmerName), nameof(trimmerIndex));
        }

        protected override object MatrixHeaderValue
        {
            get { return "All"; }
        }

        protected override string DisabledCellResourceKey
        {
            get { return "String.Common.DisabledCell"; }
        }

        protected override void UpdateEnabledFrequencies(int trimmerIndex)
        {
            // The base update runs first; if the trimmer is null, its result is kept unchanged.
            base.UpdateEnabledFrequencies(trimmerIndex);
            if (Trimmers[trimmerIndex] == null)
            {
                return;
            }

            // Otherwise the base result is replaced by the grid service's read-only state for the
            // band frequencies, evaluated for the speech program slot.
            EnabledFrequencies[trimmerIndex] =
                gridService.GetReadOnlyStateForCenterFrequencies(Trimmers[trimmerIndex].Grid.BandFrequencies,
                    ProgramSlot.Speech);
        }

        /// <summary>
        /// Shows compression rows and hides MPO rows together, or the reverse, so the two
        /// alternate; the showMPO flag itself is left unchanged.
        /// </summary>
        public void ToggleCompressionRatio(bool newValue)
        {
            if (IsAvailable)
            {
                showCompressionRatio = newValue;
                RowHeaders.Where(c => c.Value as string == CompressionRatioRowName)
                    .ForEach(c =>
                    {
                        // IsHidden is assigned only when it differs from the target value.
                        if (c.IsHidden != !showCompressionRatio)
                        {
                            c.IsHidden = !showCompressionRatio;
                        }
                    });

                RowHeaders.Where(c => c.Value as string == "MPO")
                    .ForEach(c =>
                    {
                        if (c.IsHidden != showCompressionRatio)
                        {
                            c.IsHidden = showCompressionRatio;
                        }
                    });
            }
        }

        /// <summary>
        /// Unlike ToggleCompressionRatio, this leaves the MPO rows as they are.
        /// </summary>
        public void ShowCompressionRatio(bool newValue)
        {
            if (IsAvailable)
            {
                showCompressionRatio = newValue;
                RowHeaders.Where(c => c.Value as string == CompressionRatioRowName)
                          .ForEach(c =>
                          {
                              if (c.IsHidden != !showCompressionRatio)
                              {
                                  c.IsHidden = !showCompressionRatio;
                              }
                          });
            }
        }

        /// <summary>
        /// Only affects rows already built; the flag also sets the initial visibility of the MPO
        /// row on the next rebuild.
        /// </summary>
        public void ShowMPO(bool newValue)
        {
            if (IsAvailable)
            {
                showMPO = newValue;
                RowHeaders.Where(c => c.Value as string == "MPO")
                          .ForEach(c =>
                          {
                              if (c.IsHidden != !showMPO)
                              {
                                  c.IsHidden = !showMPO;
                              }
                          });
            }
        }

        /// <summary>
        /// Collapsed variants are matched as well, so collapsed and full grids share the same row
        /// layout.
        /// </summary>
        private bool IsMpoTrimmer(int trimmerIndex)
        {
            return TrimmerConfigurations[trimmerIndex].TrimmerName == "MPO" ||
                TrimmerConfigurations[trimmerIndex].TrimmerName == "Collapsed16MPO" ||
                TrimmerConfigurations[trimmerIndex].TrimmerName == "CollapsedMPO";
        }

        private bool IsGainTrimmer(int trimmerIndex)
        {
            return TrimmerConfigurations[trimmerIndex].TrimmerName == "Gain" ||
                TrimmerConfigurations[trimmerIndex].TrimmerName == "Collapsed16Gain" ||
                TrimmerConfigurations[trimmerIndex].TrimmerName == "CollapsedGain" ||
                TrimmerConfigurations[trimmerIndex].TrimmerName == "GainSTIG" ||
                TrimmerConfigurations[trimmerIndex].TrimmerName == "CollapsedGainSTIG";
        }
        
        private bool IsCompressionRatioTrimmer(int trimmerIndex)
        {
            return TrimmerConfigurations[trimmerIndex].TrimmerName == "Compression" ||
                TrimmerConfigurations[trimmerIndex].TrimmerName == "Collapsed16Compression" ||
                TrimmerConfigurations[trimmerIndex].TrimmerName == "CollapsedCompression";
        }

        /// <summary>
        /// The factory takes the side and trimmer configurations, matching the first two
        /// constructor parameters.
        /// </summary>
        [ImportingFactory]
        public delegate FittingSideGrid Factory(StrictSide side, TrimmerConfiguration[] trimmerConfigurations);
    }
}
