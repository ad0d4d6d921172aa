/*
 * Grid view model for real-ear data. It has one row per available data origin and one column per
 * standard frequency, with a cell for every row and column pair. UpdateData copies the DataSet
 * into the cells while a flag stops the cell change handler from writing those values back. User
 * edits to a cell are parsed and added to, updated in or removed from the matching origin's point
 * collection. Only cells in the row of the current DataOrigin are enabled, and only while remote
 * assistance is off and no offsite programmer session is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using System.ComponentModel;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;

namespace Galmeria.Phoenix.GenieViews.AudiometricRecdReug
{
    public class RealEarGridData : RealEarData
    {
        #region Fields
        private readonly Lazy<IRemoteAssistanceStatus> _remoteAssistanceStatus;
        /// <summary>
        /// True only while UpdateData is filling the cells, so OnItemPropertyChanged can tell
        /// programmatic changes from user edits.
        /// </summary>
        private bool _isGridValuesUpdating;
        private bool _isTelririaProgrammerInRemote;
        #endregion

        #region Constructor
        public RealEarGridData(RealEarDataSet dataSet, Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus, IViewModelSupport viewModelSupport) : base(dataSet, viewModelSupport)
        {
            _remoteAssistanceStatus = remoteAssistanceStatus;
            ColumnHeaders = new List<HeaderViewModel>();
            RowHeaders = new List<HeaderViewModel>();
            Items = new List<CellViewModel>();
        }
        #endregion

        #region Public API
        public IList<HeaderViewModel> RowHeaders { get; }
        public IList<HeaderViewModel> ColumnHeaders { get; }
        public IList<CellViewModel> Items { get; }
        #endregion

        #region INavigationEntry
        public override void Initialize()
        {
            base.Initialize();

            _isTelririaProgrammerInRemote = EvaluateCondition("IsTelririaProgrammerInOffsiteSession");

            CreateColumnHeaders();
            CreateRowHeaders();

            CreateItems(); // create the items only after the headers are already created!
        }
        #endregion

        #region Setup and cleanup
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            // Only this grid listens to the on/off event; the cells are re-enabled by row
            // here, so non-editable rows stay disabled.
            this.SubscribeToEvent<RemoteAssistanceOnOffChangedEvent>(OnRemoteAssistanceOnOffChanged, EventThread.UIThread);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            // Cells were subscribed one by one in CreateItems, so each must also be detached here.
            UnsubscribeFromItemEvents();
            this.UnsubscribeFromEvent<RemoteAssistanceOnOffChangedEvent>(OnRemoteAssistanceOnOffChanged);
        }
        #endregion Setup and cleanup

        #region Data update
        public override void UpdateData(StrictSide side, params RealEarDataOrigin[] origins)
        {
            _isGridValuesUpdating = true;

            if (origins.IsNullOrEmpty())
            {
                // A null or empty origins array refreshes every available origin's row.
                AvailableDataOrigins.ForEach(UpdateRow);
            }
            else
            {
                foreach (var origin in origins)
                {
                    UpdateRow(origin);
                }
            }

            _isGridValuesUpdating = false;
        }

        private void UnsubscribeFromItemEvents()
        {
            foreach (var item in Items)
            {
                item.PropertyChanged -= OnItemPropertyChanged;
            }
        }
        #endregion Data update

        #region Event handlers
        private void OnRemoteAssistanceOnOffChanged(RemoteAssistanceOnOffChangedEvent e)
        {
            foreach (var item in Items)
            {
                // The enabled state is recomputed per row from the event's flag, combined with the
                // offsite-session value captured in Initialize.
                item.IsEnabled = (RealEarDataOrigin)RowHeaders[item.RowId].Value == DataOrigin && e.IsRemoteAssistanceOff
                                                                                              && !_isTelririaProgrammerInRemote;
            }
        }
        #endregion Event handlers

        #region Privates
        private void CreateColumnHeaders()
        {
            ColumnHeaders.Clear();
            // Frequencies are stored as ints in the headers, and UpdateRow and UpdateRealEarData
            // convert them back to double when matching points.
            AudiologicalConstants.Frequencies.ForEach(frequency => ColumnHeaders.Add(new HeaderViewModel { Value = (int)frequency }));
        }

        private void CreateRowHeaders()
        {
            RowHeaders.Clear();
            AvailableDataOrigins.ForEach(origin => RowHeaders.Add(new HeaderViewModel { Value = origin }));
        }

        /// <summary>
        /// Each cell's RowId and ColumnId are the indexes of its headers, so two origins and N
        /// frequencies give 2×N cells. Old cells are detached before the list is cleared, so
        /// handlers do not pile up if items are rebuilt.
        /// </summary>
        private void CreateItems()
        {
            UnsubscribeFromItemEvents();
            Items.Clear();
            foreach (HeaderViewModel rowHeader in RowHeaders)
            {
                foreach (HeaderViewModel columnHeader in ColumnHeaders)
                {
                    CellViewModel cell = new CellViewModel
                    {
                        RowId = RowHeaders.IndexOf(rowHeader), ColumnId = ColumnHeaders.IndexOf(columnHeader),
                        IsEnabled = (RealEarDataOrigin)rowHeader.Value == DataOrigin && _remoteAssistanceStatus.Value.IsOff
                                                                                     && !_isTelririaProgrammerInRemote
                    };
                    cell.PropertyChanged += OnItemPropertyChanged;

                    Items.Add(cell);
                }
            }
        }

        private void UpdateRow(RealEarDataOrigin origin)
        {
            // First throws if the origin has no row, so only origins that were in
            // AvailableDataOrigins when the row headers were built can be updated.
            int rowId = RowHeaders.IndexOf(RowHeaders.First(header => (RealEarDataOrigin)header.Value == origin));
            // Every cell in the row is blanked first, so frequencies no longer present in the
            // DataSet show as empty. The null values are ignored by UpdateRealEarData.
            Items.Where(i => i.RowId == rowId).ForEach(item => { item.Value = null; });

            // Points at non-standard frequencies are dropped because they have no column.
            var pointCollection =
                DataSet[origin].Where(
                    point => AudiologicalConstants.Frequencies.Contains(point.Frequency)).ToArray();

            if (pointCollection.Any())
            {
                UpdateRow(origin, pointCollection);
            }
        }

        private void UpdateRow(RealEarDataOrigin origin, IEnumerable<AudiologicalPoint> pointCollection)
        {
            foreach (AudiologicalPoint point in pointCollection)
            {
                // The header value is compared with the point frequency within double.Epsilon,
                // which in practice means exact equality. First throws if no column matches.
                int columnId = ColumnHeaders.IndexOf(ColumnHeaders.First(header => Math.Abs(Convert.ToDouble(header.Value, System.Globalization.CultureInfo.InvariantCulture) - point.Frequency) < double.Epsilon));
                int rowId = RowHeaders.IndexOf(RowHeaders.First(header => (RealEarDataOrigin)header.Value == origin));
                // Convert.ToInt32 rounds to the nearest even integer on ties, so 2.5 shows as 2.
                int value = Convert.ToInt32(point.Value);

                Items.First(item => item.RowId == rowId && item.ColumnId == columnId).Value = value;
            }
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is CellViewModel item && e.PropertyName == "Value" && !_isGridValuesUpdating)
            {
                UpdateRealEarData(item);
            }
        }

        private void UpdateRealEarData(CellViewModel item)
        {
            if (item?.Value == null)
            {
                return;
            }

            // The row index itself is converted to an origin value. Edits whose converted value is
            // not an available origin are ignored.
            var origin = (RealEarDataOrigin)item.RowId;

            if (!AvailableDataOrigins.Contains(origin))
            {
                return;
            }

            AudiologicalPointCollection dataOriginPointCollection = DataSet[origin];
            double frequency = Convert.ToDouble(ColumnHeaders[item.ColumnId].Value, System.Globalization.CultureInfo.InvariantCulture);

            // A number parsed with the invariant culture either updates the existing point at that
            // frequency or adds a new one.
            if (double.TryParse(item.Value.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double value))
            {
                if (dataOriginPointCollection.ContainsPoint(frequency))
                {
                    dataOriginPointCollection.UpdatePoint(frequency, value);
                }
                else
                {
                    dataOriginPointCollection.AddPoint(frequency, value);
                }
            }
            else
            {
                // Any other text removes the point, except a lone negative sign in the current UI
                // culture. That is left alone so a negative value still being typed does not
                // delete the existing point.
                if (!System.Globalization.CultureInfo.CurrentUICulture.NumberFormat.NegativeSign.Equals(item.Value.ToString()))
                {
                    if (dataOriginPointCollection.ContainsPoint(frequency))
                    {
                        dataOriginPointCollection.RemovePoint(frequency);
                    }
                }
            }
        }
        #endregion Privates
    }
}
