/*
 * Base view model for one side's audiogram shown as an editable grid, with one row per audiogram
 * type, one column per standard frequency and one cell for each row and column pair. Initialize
 * builds the headers and cells, UpdateData refills every cell from the inherited AudiogramSet, and
 * a user edit to a cell's Value flows back into the audiogram through OnItemPropertyChanged.
 * Selection is kept in step both ways with the source's selected audiogram type: a type change
 * selects the whole row, and a selection sets the type from the first selected cell's row. Two
 * flags stop these paths from feeding back into themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.AudiogramSupport
{
    public abstract class AudiogramGridSideBase : AudiogramSideBase
    {
        /// <summary>
        /// True while the SelectedItems setter runs, so a nested assignment made during its own
        /// change notification is dropped.
        /// </summary>
        private bool isSelectedItemsUpdating;
        /// <summary>
        /// True while UpdateGridData writes cells from the audiogram, so those writes are not taken
        /// as user edits and sent back.
        /// </summary>
        private bool isGridValuesUpdating;

        public abstract IEnumerable<AudiogramType> AudiogramTypes { get; }

        protected AudiogramGridSideBase(StrictSide strictSide, AudiogramSourceBase audiogramSource)
            : base(strictSide, audiogramSource)
        {
            ColumnHeaders = new List<HeaderViewModel>();
            RowHeaders = new List<HeaderViewModel>();
            Items = new List<CellViewModel>();
        }

        /// <summary>
        /// Fixed list instances filled in Initialize; each cell's RowId and ColumnId are positions
        /// in these lists.
        /// </summary>
        public IList<HeaderViewModel> RowHeaders { get; }

        public IList<HeaderViewModel> ColumnHeaders { get; }

        public IList<CellViewModel> Items
        {
            get { return GetBackingValue<IList<CellViewModel>>("Items"); }
            private set { SetBackingValue(value, "Items"); }
        }

        public IList SelectedItems
        {
            get { return GetBackingValue<IList>("SelectedItems"); }
            set
            {
                if (isSelectedItemsUpdating)
                {
                    return;
                }

                isSelectedItemsUpdating = true;
                SetBackingValue(value, "SelectedItems");
                isSelectedItemsUpdating = false;
            }
        }

        protected abstract string CurveTypeLabelSuffix { get; }

        /// <summary>
        /// Selects every cell in the row for the given type; First throws if the type has no row
        /// header.
        /// </summary>
        protected void SelectRows(AudiogramType type)
        {
            var rowId = RowHeaders.IndexOf(RowHeaders.First(header => (AudiogramType)header.Value == type));
            SelectedItems = Items.Where(item => item.RowId == rowId).ToList();
        }

        protected abstract string AudiogramStringResource { get; }

        /// <summary>
        /// Headers must exist before CreateItems, which makes the cells from them. Cell values are
        /// not filled here; that happens in UpdateData.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            CreateColumnHeaders();
            CreateRowHeaders();
            CreateItems();
        }

        public override void Uninitialize()
        {
            base.Uninitialize();

            UnsubscribeFromItemEvents();
        }

        public override void UpdateData()
        {
            base.UpdateData();

            UpdateGridData();
        }

        /// <summary>
        /// On a selection change, the first selected cell's row decides the source's selected type;
        /// an empty selection leaves the type unchanged.
        /// </summary>
        protected override void SideDataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.SideDataPropertyChanged(sender, e);

            if (e.PropertyName == "SelectedItems")
            {
                var intermediate = SelectedItems.Cast<CellViewModel>();
                if (intermediate.Any())
                {
                    var rowHeaderValue = RowHeaders[intermediate.First().RowId].Value;
                    var selectedType = AudiogramTypes.First(type => (AudiogramType)type == (AudiogramType)rowHeaderValue);
                    AudiogramSource.SelectedAudiogramType = selectedType;
                }
            }
        }

        protected override void AudiogramSourceSelectedAudiogramTypeChanged(object sender, EventArgs e)
        {
            base.AudiogramSourceSelectedAudiogramTypeChanged(sender, e);

            SelectRows(AudiogramSource.SelectedAudiogramType);
        }

        /// <summary>
        /// Rows follow the order of AudiogramTypes, and a row's position becomes the RowId of its
        /// cells, so cells must be rebuilt after this.
        /// </summary>
        protected virtual void CreateRowHeaders()
        {
            RowHeaders.Clear();
            AudiogramTypes.ForEach(type => RowHeaders.Add(new HeaderViewModel { Value = type }));
        }

        private void UnsubscribeFromItemEvents()
        {
            foreach (var item in Items)
            {
                item.PropertyChanged -= OnItemPropertyChanged;
            }
        }

        private void CreateColumnHeaders()
        {
            ColumnHeaders.Clear();
            AudiologicalConstants.Frequencies.ForEach(frequency => ColumnHeaders.Add(new HeaderViewModel { Value = (int)frequency }));
        }

        /// <summary>
        /// Old cells are detached before clearing, so discarded cells no longer write into the
        /// audiogram. Cells are created row by row, so with 3 types and 11 frequencies this would
        /// make 33 cells.
        /// </summary>
        private void CreateItems()
        {
            UnsubscribeFromItemEvents();
            Items.Clear();
            foreach (var rowHeader in RowHeaders)
            {
                foreach (var columnHeader in ColumnHeaders)
                {
                    var item = new CellViewModel { RowId = RowHeaders.IndexOf(rowHeader), ColumnId = ColumnHeaders.IndexOf(columnHeader) };
                    item.PropertyChanged += OnItemPropertyChanged;
                    Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Empties every cell and gives it the empty-value tooltip, then fills the rows of types
        /// that have points; the flag keeps these writes out of OnItemPropertyChanged.
        /// </summary>
        private void UpdateGridData()
        {
            isGridValuesUpdating = true;

            Items.ForEach(i =>
            {
                i.Value = null;
                i.ToolTip = ResolveCellToolTip(i, null);
            });
            AudiogramTypes.ForEach(type =>
            {
                if (AudiogramSet[type].Any())
                {
                    UpdateRow(type, AudiogramSet[type]);
                }
            });

            isGridValuesUpdating = false;
        }

        /// <summary>
        /// For each point, finds the column whose header equals the point's frequency and the row
        /// for the type, then sets that cell's value and tooltip. First throws if a frequency has
        /// no column.
        /// </summary>
        private void UpdateRow(AudiogramType type, IEnumerable<AudiogramPoint> audiogram)
        {
            foreach (var point in audiogram)
            {
                var intermediateCIndex = ColumnHeaders.First(header => Math.Abs(Convert.ToDouble(header.Value, CultureInfo.InvariantCulture) - point.Frequency) < double.Epsilon);
                var col = ColumnHeaders.IndexOf(intermediateCIndex);

                var intermediateRIndex = RowHeaders.First(header => (AudiogramType)header.Value == type);
                var row = RowHeaders.IndexOf(intermediateRIndex);

                var cell = Items.First(item => item.RowId == row && item.ColumnId == col);
                cell.Value = point.Value;
                cell.ToolTip = ResolveCellToolTip(cell, point.MeasurementPointTag);
            }
        }

        /// <summary>
        /// Only non-null Value changes made outside UpdateGridData reach the audiogram, so setting
        /// a cell to null does not remove its point here.
        /// </summary>
        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = sender as CellViewModel;
            if (item?.Value != null && e.PropertyName == "Value" && !isGridValuesUpdating)
            {
                var rowHeaderValue = RowHeaders[item.RowId].Value;
                var selectedType = AudiogramTypes.First(type => type == (AudiogramType)rowHeaderValue);
                UpdateAudiogram(AudiogramSet[selectedType], item);
            }
        }

        /// <summary>
        /// The cell's value is parsed from its text with invariant culture and stored unrounded,
        /// unlike graph clicks. A failed parse, as for non-numeric text, removes any existing point
        /// at that frequency instead of storing anything.
        /// </summary>
        private void UpdateAudiogram(Audiogram audiogram, CellViewModel item)
        {
            var frequency = Convert.ToDouble(ColumnHeaders[item.ColumnId].Value, CultureInfo.InvariantCulture);
            double value;
            var success = double.TryParse(item.Value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);

            // -0 needs to be converted to 0 because it shows up in the Proprietary worksheet report 
            value = value.EnsureNonNegativeZero();

            if (success)
            {
                if (audiogram.ContainsPoint(frequency))
                {
                    audiogram.UpdatePoint(frequency, value);
                }
                else
                {
                    audiogram.AddPoint(frequency, value);
                }
            }
            else
            {
                if (audiogram.ContainsPoint(frequency))
                {
                    audiogram.RemovePoint(frequency);
                }
            }
        }

        /// <summary>
        /// Builds the tooltip from resource strings: the curve label from the row's type plus
        /// CurveTypeLabelSuffix, the frequency label from the column header, and the tag text.
        /// </summary>
        private string ResolveCellToolTip(CellViewModel cell, string measurementPointTag)
        {
            var type = (AudiogramType)RowHeaders[cell.RowId].Value;
            var curveType = ("String.Common.AudiogramType." + type + CurveTypeLabelSuffix).GetString();
            var value = cell.Value;
            var frequency = Convert.ToDouble(ColumnHeaders[cell.ColumnId].Value, CultureInfo.InvariantCulture);
            var formattedFrequency = ("String.Common.Frequency." + frequency).GetString();
            var formattedTag = ToolTipResolverBase.GetMeasurementTagString(measurementPointTag);

            // An empty cell uses the format with curve type and frequency only.
            if (value == null)
            {
                var resultStringKey = "String." + AudiogramStringResource + ".CellToolTip.Format(Curvetype.Frequency)";
                var resultFormat = resultStringKey.GetString();
                return string.Format(CultureInfo.InvariantCulture, resultFormat, curveType, formattedFrequency);
            }

            // With a value, the format passes curve type, value and frequency in that order, and
            // adds the tag as the fourth argument only when the tag text is non-empty.
            if (!string.IsNullOrEmpty(formattedTag))
            {
                var resultStringKey = "String." + AudiogramStringResource + ".CellToolTip.Format(Curvetype.Value.Frequency.Tag)";
                var resultFormat = resultStringKey.GetString();
                return string.Format(CultureInfo.InvariantCulture, resultFormat, curveType, value, formattedFrequency, formattedTag);
            }

            var stringKey = "String." + AudiogramStringResource + ".CellToolTip.Format(Curvetype.Value.Frequency)";
            var format = stringKey.GetString();
            return string.Format(CultureInfo.InvariantCulture, format, curveType, value, formattedFrequency);
        }
    }
}
