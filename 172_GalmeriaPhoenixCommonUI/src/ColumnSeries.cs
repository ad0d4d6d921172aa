/*
 * Provides a WPF column series whose columns are drawn from a DataTemplate and carry per-column
 * data, an Id and a command. The WPF-side ColumnSeries holds these as dependency properties, and
 * SynchronizeProperties copies them onto its ColumnSeriesImplementation, with Data becoming
 * Labels. When that model refreshes its data, UpdateData rebuilds every actual item as a
 * ColumnItem tagged with its index, the series Id, the matching Labels entry and the Command.
 * RenderItem then hands each item and the template to the render context instead of painting a
 * filled rectangle.
 */
using System;
using OxyPlot.Wpf;
using System.Windows;
using OxyPlot.Series;
using System.Windows.Markup;
using OxyPlot;
using System.Windows.Input;

namespace Galmeria.Phoenix.CommonUI
{
    public class ColumnSeries : OxyPlot.Wpf.ColumnSeries
    {
        /// <summary>
        /// Each of the four properties registers AppearanceChanged, so changing any of them goes
        /// through the same callback as the base series' visual properties.
        /// </summary>
        public static readonly DependencyProperty ColumnTemplateProperty =
            DependencyProperty.Register("ColumnTemplate", typeof(DataTemplate), typeof(ColumnSeries),
                new PropertyMetadata(null, AppearanceChanged));

        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(ExtendedHierarchicalUIData[]), typeof(ColumnSeries),
                new PropertyMetadata(Array.Empty<ExtendedHierarchicalUIData>(), AppearanceChanged));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(ColumnSeries),
                new PropertyMetadata(null, AppearanceChanged));

        public static readonly DependencyProperty IdProperty =
            DependencyProperty.Register("Id", typeof(string), typeof(ColumnSeries),
                new PropertyMetadata(null, AppearanceChanged));

        public ColumnSeries() : base()
        {
            // Replaces the base model so that SynchronizeProperties can cast the series it
            // receives to ColumnSeriesImplementation.
            InternalSeries = new ColumnSeriesImplementation();
        }
        public DataTemplate ColumnTemplate
        {
            get => (DataTemplate)GetValue(ColumnTemplateProperty);
            set => SetValue(ColumnTemplateProperty, value);
        }

        public ExtendedHierarchicalUIData[] Data
        {
            get => (ExtendedHierarchicalUIData[])GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        public ICommand? Command
        {
            get => (ICommand?)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public string? Id
        {
            get => (string?)GetValue(IdProperty);
            set => SetValue(IdProperty, value);
        }

        protected override void SynchronizeProperties(OxyPlot.Series.Series series)
        {
            base.SynchronizeProperties(series);

            var seriesImplementation = (ColumnSeriesImplementation)series;
            seriesImplementation.ColumnTemplate = ColumnTemplate;
            // Data is passed on as Labels, and element i is attached to the column at index i.
            seriesImplementation.Labels = Data;
            seriesImplementation.Command = Command;
            seriesImplementation.Id = Id;
        }
    }

    public class ColumnSeriesImplementation : OxyPlot.Series.ColumnSeries, IDataPointProvider
    {
        public DataTemplate ColumnTemplate { get; set; }
        public ExtendedHierarchicalUIData[] Labels { get; set; }
        public ICommand Command { get; set; }
        public string Id { get; set; }
        protected override void RenderItem(IRenderContext rc, OxyRect clippingRect, double topValue, double categoryValue, double actualBarWidth, BarItemBase item, OxyRect rect)
        {
            rc.DrawContent(item, this.ColumnTemplate, rect.Left, rect.Top, rect.Width, rect.Height);
        }
        protected override void UpdateData()
        {
            base.UpdateData();
            for (int i = 0; i < ActualItems.Count; i++)
            {
                // Columns past the end of Labels, or every column when Labels is null, get a null
                // data object; e.g. with 3 labels and 5 columns, columns 3 and 4 have none.
                var label = Labels?.Length > i ? Labels[i] : null;

                // Only Value is taken from the existing item; the category index is set to the
                // item's position.
                ActualItems[i] = new ColumnItem(ActualItems[i].Value, i, Id, label, Command);
            }
        }

        public virtual DataPoint? GetDataPoint(ScreenPoint screenPoint)
        {
            // Searches without interpolation, so the result is the data point of the nearest item,
            // or null when nothing is hit.
            var trackerHitResult = GetNearestPoint(screenPoint, false);
            if (trackerHitResult == null)
                return null;

            return trackerHitResult.DataPoint;
        }
    }
}
