/*
 * Shows the current fitting session's battery replacement history as a three-column grid: the
 * date, the instrument serial number formatted by side, and the battery serial number. Initialize
 * builds the column headers, loads the session's history from the battery replacement manager
 * sorted newest first, and turns it into cells. A history-changed event for the same session
 * reloads the data and rebuilds the cells, while the column headers stay as built. Cells form one
 * flat list addressed by RowId and ColumnId, and the row header collection only supplies the row
 * count.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Batteries.ReplacementHistory
{
    [Export(typeof(ReplacementHistoryViewModel), IsSingleton = false)]
    public class ReplacementHistoryViewModel : PhoenixViewModelBase
    {
        private readonly Lazy<IBatteryReplacementManager> batteryReplacementManager;
        private readonly Lazy<IFittingSupport> fittingSupport;
        /// <summary>
        /// Null until RefreshBatteryReplacementHistoryData runs; CreateItems iterates it, so a
        /// refresh must always come first.
        /// </summary>
        private List<BatteryReplacement> sortedBatteryReplacementHistory;
        private readonly Lazy<IDisplayDateTimeProvider> displayDateTimeProvider;
        
        [ImportingConstructor]
        public ReplacementHistoryViewModel(
            IViewModelSupport viewModelSupport,            
            Lazy<IBatteryReplacementManager> batteryReplacementManager, 
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IDisplayDateTimeProvider> displayDateTimeProvider
            ) : base(viewModelSupport)
        {
            // The collections are created once here and never replaced; later updates go through
            // Reset, so the properties are never null, even before Initialize.
            ColumnHeaders = new UICollection<HeaderViewModel>();
            Items = new UICollection<CellViewModel>();
            RowHeaders = new UICollection<HeaderViewModel>();

            this.batteryReplacementManager = batteryReplacementManager;
            this.fittingSupport = fittingSupport;
            this.displayDateTimeProvider = displayDateTimeProvider;
        }

        public UICollection<HeaderViewModel> ColumnHeaders { get; }

        public UICollection<HeaderViewModel> RowHeaders { get; }

        public UICollection<CellViewModel> Items { get; }

        public override void Initialize()
        {
            base.Initialize();

            // The order matters: CreateItems needs the list loaded by the refresh call before it.
            CreateColumnHeaders();
            RefreshBatteryReplacementHistoryData();
            CreateItems();
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            SubscribeToEvent<BatteryReplacementHistoryChangedEvent>(OnBatteryReplacementHistoryChangedEvent);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<BatteryReplacementHistoryChangedEvent>(OnBatteryReplacementHistoryChangedEvent);
        }

        [LanguageChangeAware]
        private void CreateColumnHeaders()
        {
            var columnHeaders = new UICollection<HeaderViewModel>();

            // Header ColumnId values 0, 1 and 2 match the ColumnId given to each row's date, side
            // and battery cells.
            var cellDate = new HeaderViewModel
            {
                Value = "Date",
                ColumnId = 0,
            };
            columnHeaders.Add(cellDate);

            var cellInstrumentSerialNumber = new HeaderViewModel
            {
                Value = "InstrumentSerialNumber",
                ColumnId = 1,
            };
            columnHeaders.Add(cellInstrumentSerialNumber);

            var cellBatterySerialNumber = new HeaderViewModel
            {
                Value = "BatterySerialNumber",
                ColumnId = 2
            };
            columnHeaders.Add(cellBatterySerialNumber);

            // The full header list is built first and then passed to Reset in one call.
            ColumnHeaders.Reset(columnHeaders);
        }

        [LanguageChangeAware]
        private void CreateItems()
        {
            var cells = new UICollection<CellViewModel>();
            // Counts the rows built; after the loop it equals the number of history entries.
            var currentRow = 0;
            foreach (var item in sortedBatteryReplacementHistory)
            {
                var cellDate = new CellViewModel
                {
                    Value = displayDateTimeProvider.Value.ToShortDateString(item.Date.Date),
                    RowId = currentRow,
                    ColumnId = 0
                };
                cells.Add(cellDate);

                var cellSide = new CellViewModel
                {
                    Value = string.Format(CultureInfo.InvariantCulture,
                        $"String.Batteries.ReplacementHistory.Side.{item.Side}.Format(SerialNumber)".GetString(),
                        item.InstrumentSerialNumber),
                    RowId = currentRow,
                    ColumnId = 1,
                    ValueState = GetCellSide(item.Side)
                };
                cells.Add(cellSide);

                var cellTimeOfUse = new CellViewModel
                {
                    Value = item.BatterySerialNumber,
                    RowId = currentRow,
                    ColumnId = 2,
                    ValueState = GetCellSide(item.Side)
                };
                cells.Add(cellTimeOfUse);

                ++currentRow;
            }

            Items.Reset(cells);
            // For example, three history entries give nine cells and a row header array of three
            // null entries, so the row count matches the cells.
            RowHeaders.Reset(new HeaderViewModel[currentRow]);
        }

        private static string GetCellSide(StrictSide side)
        {
            // Any side other than Left, not only Right, maps to "Right".
            return side == StrictSide.Left
                ? "Left"
                : "Right";
        }

        private void RefreshBatteryReplacementHistoryData()
        {
            // History is fetched for the current fitting session id only.
            var batteryReplacementHistories =
                batteryReplacementManager.Value.GetBatteryReplacementHistory(fittingSupport.Value.SessionId);

            // Newest first, so row 0 is the latest replacement. LINQ ordering is stable, so
            // entries with equal dates keep the manager's order.
            sortedBatteryReplacementHistory =
                batteryReplacementHistories.OrderByDescending(x => x.Date).ToList();
        }

        private void OnBatteryReplacementHistoryChangedEvent(BatteryReplacementHistoryChangedEvent e)
        {
            // Events for other sessions are ignored; otherwise the grid would reload with
            // unrelated changes.
            if (e.FittingSessionId != fittingSupport.Value.SessionId)
                return;

            // Reloads before rebuilding, so CreateItems reads the fresh list.
            RefreshBatteryReplacementHistoryData();
            CreateItems();
        }
    }
}
