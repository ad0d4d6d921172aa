/*
 * Supplies the cell layout for one side of a tinnitus grid from its trimmer configurations. Every
 * row is labelled dBSPL, level order and the row-to-level mapping come from GainGridHelper, and no
 * collapsed column headers are provided. Setting CanModifySignalLevel refreshes which cells are
 * enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.GenieViews.TinnitusBroadbandSounds
{
    [Export(typeof(TinnitusSideGrid))]
    public sealed class TinnitusSideGrid : TrimmerBasedGridData
    {
        private bool canModifySignalLevel;

        public override string Unit { get; } = "Tinnitus";

        [ImportingConstructor]
        public TinnitusSideGrid(StrictSide side, TrimmerConfiguration[] trimmerConfigurations, Lazy<ISelectionSupport> selectionSupport)
            : base(side, selectionSupport)
        {
            TrimmerConfigurations = trimmerConfigurations;
        }

        public bool CanModifySignalLevel
        {
            get { return canModifySignalLevel; }
            set
            {
                canModifySignalLevel = value;
                // Refreshes the enabled state right away, so cells follow the flag without a
                // separate call.
                RefreshEnabledState();
            }
        }

        public override TrimmerConfiguration[] TrimmerConfigurations { get; set; }

        protected override string[] GetCollapsedColumnHeaders(int length, string fittingBandContext)
        {
            // Returns null, so this grid has no collapsed column headers.
            return null;
        }

        protected override string[] GetRowHeadersNames(int trimmerIndex, double[] levels)
        {
            // One dBSPL label per level; for example, three levels give three identical labels.
            return levels.Select(c => "dBSPL").ToArray();
        }

        protected override IEnumerable<int> GetOrderedLevelIndexes(int trimmerIndex, double[] levels)
        {
            return GainGridHelper.GetOrderedLevelIndexes(levels);
        }

        protected override int GetUiRowIndex(int trimmerIndex, int levelIndex, double[] levels)
        {
            // Maps a level index directly to its row; the reverse direction goes through
            // GainGridHelper in GetLevelIndex.
            return levelIndex;
        }

        protected override int GetLevelIndex(int trimmerIndex, int uiRowIndex, double[] levels)
        {
            return GainGridHelper.GetGainLevelIndex(uiRowIndex, levels);
        }

        protected override object MatrixHeaderValue { get; } = "All";

        protected override string DisabledCellResourceKey { get; } = "String.Common.DisabledCell";

        [ImportingFactory]
        public delegate TinnitusSideGrid Factory(StrictSide side, TrimmerConfiguration[] trimmerConfigurations);
    }
}
