/*
 * Builds a table of tinnitus wearing-time hours and keeps it current. The table has one row per
 * program slot, each with a Default and a Maximum volume column. Initialize sets up the headers,
 * fills the rows from the tinnitus support's wearing times for the current fitting session, and
 * reads the under-18 flag. A trimmer change in that session to MaxWearingTime or
 * MaxWearingTimeMaxVC updates only the affected cells, through recentTimetableData. A change of
 * the tinnitus volume control switch, or a settings requery, rebuilds the whole table. Each cell
 * shows the hours of the side that counts, a no-limit text from 24 hours, or a disabled text.
 */
using Galmeria.Phoenix.BusinessLogic;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.MaxWearingTimetable
{
    [Export(typeof(MaxWearingTimetableViewModel), IsSingleton = false)]
    public class MaxWearingTimetableViewModel : PhoenixViewModelBase
    {
        private readonly Lazy<IClientSupport> clientSupport;
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IFittingSupport> fittingSupport;
        /// <summary>
        /// Entries from the last UpdateTimetable, matched by ProgramSlot when single trimmer values
        /// change; null until the first UpdateTimetable, in which case trimmer updates find no
        /// entry and do nothing.
        /// </summary>
        private TinnitusWearingTimes[]? recentTimetableData;
        /// <summary>
        /// Per-side on/off state of the tinnitus volume control, refreshed by every
        /// UpdateTimetable; it decides whether Maximum cells show hours or the disabled text, and
        /// which sides count when choosing a side's value.
        /// </summary>
        private Sideable<bool> enabledTinnitusVolumeControl = new();

        [ImportingConstructor]
        public MaxWearingTimetableViewModel(
            Lazy<IClientSupport> clientSupport,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<ITinnitusSupport> tinnitusSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IFittingSupport> fittingSupport,
            IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
            this.clientSupport = clientSupport;
            this.trimmerManager = trimmerManager;
            this.tinnitusSupport = tinnitusSupport;
            this.selectionSupport = selectionSupport;
            this.fittingSupport = fittingSupport;
        }

        public HeaderViewModel MatrixHeader
        {
            get { return GetBackingValue<HeaderViewModel>(); }
            private set { SetBackingValue(value); }
        }

        /// <summary>
        /// One header per program slot in ascending slot order, whose RowId matches the RowId of
        /// that row's two cells in Hours; created empty by InitializeHeaders and cleared and
        /// refilled by UpdateTimetable.
        /// </summary>
        public IList<HeaderViewModel> RowHeaders
        {
            get { return GetBackingValue<IList<HeaderViewModel>>(); }
            private set { SetBackingValue(value); }
        }

        /// <summary>
        /// Default and Maximum, with a Program header put first when the MultiProgram feature is
        /// enabled.
        /// </summary>
        public IList<HeaderViewModel> ColumnHeaders
        {
            get { return GetBackingValue<IList<HeaderViewModel>>(); }
            private set { SetBackingValue(value); }
        }

        /// <summary>
        /// Flat list with two cells per row, Default then Maximum; ColumnId holds the int value of
        /// the ColumnType and GroupId the program slot, which is how single cells are found again.
        /// </summary>
        public IList<CellViewModel> Hours
        {
            get { return GetBackingValue<IList<CellViewModel>>(); }
            private set { SetBackingValue(value); }
        }

        public bool IsClientUnder18
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Headers must be created before UpdateTimetable, because it clears and adds to the
        /// RowHeaders collection that InitializeHeaders creates.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            InitializeHeaders();
            UpdateTimetable();
            UpdateIsClientUnder18();
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            SubscribeToEvent<TrimmerChangedEvent>(OnTrimmerChanged);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<TrimmerChangedEvent>(OnTrimmerChanged);
        }

        /// <summary>
        /// Rebuilds the whole table, including the volume control state, when settings of this
        /// fitting session are requeried; events for other sessions are ignored.
        /// </summary>
        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);

            if (eventData.FittingSessionId == fittingSupport.Value.SessionId)
            {
                UpdateTimetable();
            }
        }

        /// <summary>
        /// Only paths of this session count. Tinnitus MaxWearingTime paths feed the Default column
        /// and MaxWearingTimeMaxVC paths the Maximum column, cell by cell. A LocalControl
        /// TinnitusVolumeControlOnOff path rebuilds the table, since it changes which sides count
        /// and whether Maximum cells are disabled.
        /// </summary>
        private void OnTrimmerChanged(TrimmerChangedEvent e)
        {
            if (e.FittingSessionId == fittingSupport.Value.SessionId)
            {
                var maxWearingTimetableTrimmerPaths = e.TrimmerPath
                    .Where(trimmer => TrimmerPath.GetPart(trimmer, TrimmerPathKey.Unit) == "Tinnitus" &&
                                      (TrimmerPath.GetPart(trimmer, TrimmerPathKey.Name) == "MaxWearingTime" ||
                                       TrimmerPath.GetPart(trimmer, TrimmerPathKey.Name) == "MaxWearingTimeMaxVC")).ToArray();

                if (maxWearingTimetableTrimmerPaths.Any())
                {
                    UpdateSelectedValuesInTimetable(maxWearingTimetableTrimmerPaths);
                }

                if (e.TrimmerPath.Where(trimmer => TrimmerPath.GetPart(trimmer, TrimmerPathKey.Unit) == "LocalControl" &&
                                                   TrimmerPath.GetPart(trimmer, TrimmerPathKey.Name) == "TinnitusVolumeControlOnOff").Any())
                {
                    UpdateTimetable();
                }
            }
        }

        /// <summary>
        /// For each matrix trimmer, the path's group id gives the program slot and so the row, and
        /// the name picks the column. The first matrix element is stored for that side in the
        /// slot's entry, and the matching cell text is recomputed. Slots with no entry or no cell
        /// are skipped. Example: a right-side MaxWearingTimeMaxVC path in slot S sets the right
        /// MaximumHours of S's entry and refreshes S's Maximum cell.
        /// </summary>
        private void UpdateSelectedValuesInTimetable(string[] maxWearingTimetableTrimmerPaths)
        {
            foreach (var matrixTrimmer in trimmerManager.Value.GetMatrixTrimmers(fittingSupport.Value.SessionId, maxWearingTimetableTrimmerPaths))
            {
                var path = matrixTrimmer.Path;
                var programSlot = TrimmerPath.GetPart(path, TrimmerPathKey.GroupId).ToProgramSlot();
                // Any side part other than the text of StrictSide.Right is treated as Left.
                var side = TrimmerPath.GetPart(path, TrimmerPathKey.Side) == StrictSide.Right.ToString() ? StrictSide.Right : StrictSide.Left;
                var isDefault = TrimmerPath.GetPart(path, TrimmerPathKey.Name) == "MaxWearingTime";
                var entry = recentTimetableData?.FirstOrDefault(c => c.ProgramSlot == programSlot);

                if (entry != null)
                {
                    if (isDefault)
                    {
                        entry.DefaultHours.Assign(side, matrixTrimmer.Value[0][0]);
                    }
                    else
                    {
                        entry.MaximumHours.Assign(side, matrixTrimmer.Value[0][0]);
                    }

                    // The row is found through GroupId, the program slot as int, and the column
                    // through ColumnId.
                    var cell = Hours.Where(row => row.GroupId == (int)programSlot).FirstOrDefault(c => c.ColumnId == (int)(isDefault ? ColumnType.DefaultTinnitusVolume : ColumnType.MaximumTinnitusVolume));

                    if (cell != null)
                    {
                        var columnType = isDefault ? ColumnType.DefaultTinnitusVolume : ColumnType.MaximumTinnitusVolume;
                        cell.Value = GetHoursOrNoLimit(columnType, entry);
                    }
                }
            }
        }

        /// <summary>
        /// Rereads the volume control state and wearing times, replaces Hours with a new collection
        /// and refills RowHeaders in ascending slot order, so RowId 0 is the lowest slot. Example:
        /// three entries give rows 0, 1 and 2 with six cells. recentTimetableData is set last from
        /// the same result so later cell updates can find entries by slot.
        /// </summary>
        private void UpdateTimetable()
        {
            enabledTinnitusVolumeControl = tinnitusSupport.Value.GetVolumeControlStatus(fittingSupport.Value.SessionId);

            var maxWearingEntries = tinnitusSupport.Value.GetWearingTimes(fittingSupport.Value.SessionId);
            Hours = new UICollection<CellViewModel>();
            var rowId = 0;
            RowHeaders.Clear();
            foreach (var maxWearingEntry in maxWearingEntries.OrderBy(x => x.ProgramSlot))
            {
                RowHeaders.Add(new HeaderViewModel { Value = maxWearingEntry.ProgramSlot, RowId = rowId });
                Hours.Add(CreateCell((int)ColumnType.DefaultTinnitusVolume, maxWearingEntry, ColumnType.DefaultTinnitusVolume, rowId));
                Hours.Add(CreateCell((int)ColumnType.MaximumTinnitusVolume, maxWearingEntry, ColumnType.MaximumTinnitusVolume, rowId));
                rowId++;
            }

            recentTimetableData = maxWearingEntries.ToArray();
        }

        /// <summary>
        /// The cell text comes from a delegate rather than a fixed string, so GetHoursOrNoLimit
        /// computes it from the entry and the volume control state of the time it is evaluated.
        /// </summary>
        private CellViewModel CreateCell(int columnId, TinnitusWearingTimes maxWearingEntry, ColumnType columnType, int rowId)
        {
            var cell = new CellViewModel()
            {
                RowId = rowId,
                ColumnId = columnId,
                GroupId = (int)maxWearingEntry.ProgramSlot
            };

            cell.SetValueDelegate(() => GetHoursOrNoLimit(columnType, maxWearingEntry));

            return cell;
        }

        /// <summary>
        /// Takes the side value chosen by GetLowestWearingTimeValue. A Maximum cell whose chosen
        /// side has volume control off shows the disabled text; 24 hours or more shows the no-limit
        /// text; otherwise the hours are truncated to an int and put into the localized format.
        /// Example: 7.9 gives 7, 24 gives no limit.
        /// </summary>
        private string GetHoursOrNoLimit(ColumnType columnType, TinnitusWearingTimes maxWearingEntry)
        {
            var lowestValuePerSide = GetLowestWearingTimeValue(columnType, maxWearingEntry);

            if (columnType == ColumnType.MaximumTinnitusVolume && !enabledTinnitusVolumeControl.Value(lowestValuePerSide.Item1))
            {
                return GetLocalizedString("String.MaxWearingTimetable.DisabledCell");
            }
            else if (lowestValuePerSide.Item2 >= 24)
            {
                return GetLocalizedString("String.MaxWearingTimetable.NoLimit");
            }
            else
            {
                var hoursFormat = GetLocalizedString("String.MaxWearingTimetable.HoursEntry.Format(Hours)");
                return string.Format(CultureInfo.InvariantCulture, hoursFormat, (int)lowestValuePerSide.Item2);
            }
        }

        private void InitializeHeaders()
        {
            MatrixHeader = new HeaderViewModel();
            {
                var columnHeaders = new UICollection<HeaderViewModel>();
                columnHeaders.Add(new HeaderViewModel { Value = "Default" });
                columnHeaders.Add(new HeaderViewModel { Value = "Maximum" });
                ColumnHeaders = columnHeaders;
                if (IsFeatureEnabled(FeatureName.MultiProgram))
                {
                    ColumnHeaders.Insert(0, new HeaderViewModel { Value = "Program" });
                }
            }

            RowHeaders = new UICollection<HeaderViewModel>();
        }

        private void UpdateIsClientUnder18()
        {
            IsClientUnder18 = clientSupport.Value.IsClientUnder18(fittingSupport.Value.SessionId);
        }

        /// <summary>
        /// A side qualifies for Default always, and for Maximum only with its volume control on.
        /// Binaural: returns the first available side that qualifies and is strictly lower than the
        /// other side, or, for Maximum, whose other side has volume control off. Monaural: returns
        /// the first available side that qualifies. With no match the result falls back to Left.
        /// Example: binaural Maximum with control on only at Right, Right 12 and Left 10, returns
        /// Right 12, since Left's value does not count.
        /// </summary>
        private Tuple<StrictSide, double> GetLowestWearingTimeValue(ColumnType columnType, TinnitusWearingTimes maxWearingEntry)
        {
            var wearingTimeValues = columnType == ColumnType.DefaultTinnitusVolume ? maxWearingEntry.DefaultHours : maxWearingEntry.MaximumHours;
            foreach (var side in selectionSupport.Value.AvailableSides)
            {
                if (selectionSupport.Value.IsBinaural)
                {
                    if (IsSideLower(side, columnType, wearingTimeValues))
                    {
                        return new Tuple<StrictSide, double>(side, wearingTimeValues.Value(side));
                    }
                }
                else
                {
                    if (columnType == ColumnType.DefaultTinnitusVolume || enabledTinnitusVolumeControl.Value(side))
                    {
                        return new Tuple<StrictSide, double>(side, wearingTimeValues.Value(side));
                    }
                }
            }

            return new Tuple<StrictSide, double>(StrictSide.Left, wearingTimeValues.Value(StrictSide.Left));
        }

        private bool IsSideLower(StrictSide side, ColumnType columnType, Sideable<double> values)
        {
            // Strictly lower than a qualifying other side, so a tie between two qualifying sides
            // never picks a side here and leads to the Left fallback.
            return (columnType == ColumnType.DefaultTinnitusVolume || enabledTinnitusVolumeControl.Value(side)) &&
                    (values.Value(side) < values.Value(side.Flip()) ||
                     (columnType == ColumnType.MaximumTinnitusVolume && !enabledTinnitusVolumeControl.Value(side.Flip())));
        }

        /// <summary>
        /// The int values of these members are stored as each cell's ColumnId and used to find
        /// cells again.
        /// </summary>
        private enum ColumnType
        {
            DefaultTinnitusVolume,
            MaximumTinnitusVolume
        }
    }
}
