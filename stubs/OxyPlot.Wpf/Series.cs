// Stand-in for OxyPlot.Wpf (not served here): the WPF elements wrapping OxyPlot series.
namespace OxyPlot.Wpf
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// WPF element of a series: its items and properties are copied to the wrapped <see cref="InternalSeries"/>
    /// when the plot model is built (<see cref="CreateModel"/>).
    /// </summary>
    public abstract class Series : ItemsControl
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            "Color", typeof(Color), typeof(Series), new PropertyMetadata(ConverterExtensions.Automatic, AppearanceChanged));

        /// <summary>Gets or sets the OxyPlot series this element wraps.</summary>
        public OxyPlot.Series.Series InternalSeries { get; protected set; }

        public Color Color
        {
            get { return (Color)this.GetValue(ColorProperty); }
            set { this.SetValue(ColorProperty, value); }
        }

        /// <summary>Creates (synchronizes) the OxyPlot series.</summary>
        public OxyPlot.Series.Series CreateModel()
        {
            this.SynchronizeProperties(this.InternalSeries);
            return this.InternalSeries;
        }

        /// <summary>Tells the plot holding this element that its look changed.</summary>
        protected static void AppearanceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Series)d).OnVisualChanged();
        }

        /// <summary>Tells the plot holding this element that its data changed.</summary>
        protected static void DataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Series)d).OnDataChanged();
        }

        protected void OnVisualChanged()
        {
            (this.Parent as IPlot)?.ElementAppearanceChanged(this);
        }

        protected void OnDataChanged()
        {
            (this.Parent as IPlot)?.ElementDataChanged(this);
        }

        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            this.OnDataChanged();
        }

        /// <summary>Copies the element's properties to the series.</summary>
        protected virtual void SynchronizeProperties(OxyPlot.Series.Series s)
        {
            s.IsVisible = this.Visibility == Visibility.Visible;
        }
    }

    /// <summary>
    /// Series whose points come from the items source (items that are data points or provide one).
    /// </summary>
    public abstract class DataPointSeries : Series
    {
        protected override void SynchronizeProperties(OxyPlot.Series.Series series)
        {
            base.SynchronizeProperties(series);
            var s = (OxyPlot.Series.DataPointSeries)series;
            s.ItemsSource = this.ItemsSource;
        }
    }

    /// <summary>
    /// WPF element of a line series.
    /// </summary>
    public class LineSeries : DataPointSeries
    {
        public static readonly DependencyProperty MarkerStrokeProperty = DependencyProperty.Register(
            "MarkerStroke", typeof(Color), typeof(LineSeries), new PropertyMetadata(ConverterExtensions.Automatic, AppearanceChanged));

        public static readonly DependencyProperty MarkerFillProperty = DependencyProperty.Register(
            "MarkerFill", typeof(Color), typeof(LineSeries), new PropertyMetadata(ConverterExtensions.Automatic, AppearanceChanged));

        public static readonly DependencyProperty DataFieldXProperty = DependencyProperty.Register(
            "DataFieldX", typeof(string), typeof(LineSeries), new PropertyMetadata(null, DataChanged));

        public static readonly DependencyProperty DataFieldYProperty = DependencyProperty.Register(
            "DataFieldY", typeof(string), typeof(LineSeries), new PropertyMetadata(null, DataChanged));

        public LineSeries()
        {
            this.InternalSeries = new OxyPlot.Series.LineSeries();
        }

        public string DataFieldX
        {
            get { return (string)this.GetValue(DataFieldXProperty); }
            set { this.SetValue(DataFieldXProperty, value); }
        }

        public string DataFieldY
        {
            get { return (string)this.GetValue(DataFieldYProperty); }
            set { this.SetValue(DataFieldYProperty, value); }
        }

        public Color MarkerStroke
        {
            get { return (Color)this.GetValue(MarkerStrokeProperty); }
            set { this.SetValue(MarkerStrokeProperty, value); }
        }

        public Color MarkerFill
        {
            get { return (Color)this.GetValue(MarkerFillProperty); }
            set { this.SetValue(MarkerFillProperty, value); }
        }

        protected override void SynchronizeProperties(OxyPlot.Series.Series series)
        {
            base.SynchronizeProperties(series);
            var s = (OxyPlot.Series.LineSeries)series;
            s.Color = this.Color.ToOxyColor();
            s.MarkerStroke = this.MarkerStroke.ToOxyColor();
            s.MarkerFill = this.MarkerFill.ToOxyColor();
            s.DataFieldX = this.DataFieldX;
            s.DataFieldY = this.DataFieldY;
        }
    }

    /// <summary>
    /// WPF element of a bar or column series: bars of the items' values (ValueField), stacked when IsStacked.
    /// </summary>
    public abstract class BarSeriesBase : Series
    {
        public static readonly DependencyProperty ValueFieldProperty = DependencyProperty.Register(
            "ValueField", typeof(string), typeof(BarSeriesBase), new PropertyMetadata(null, DataChanged));

        public static readonly DependencyProperty IsStackedProperty = DependencyProperty.Register(
            "IsStacked", typeof(bool), typeof(BarSeriesBase), new PropertyMetadata(false, AppearanceChanged));

        public static readonly DependencyProperty FillColorProperty = DependencyProperty.Register(
            "FillColor", typeof(Color), typeof(BarSeriesBase), new PropertyMetadata(ConverterExtensions.Automatic, AppearanceChanged));

        public string ValueField
        {
            get { return (string)this.GetValue(ValueFieldProperty); }
            set { this.SetValue(ValueFieldProperty, value); }
        }

        public bool IsStacked
        {
            get { return (bool)this.GetValue(IsStackedProperty); }
            set { this.SetValue(IsStackedProperty, value); }
        }

        public Color FillColor
        {
            get { return (Color)this.GetValue(FillColorProperty); }
            set { this.SetValue(FillColorProperty, value); }
        }

        protected override void SynchronizeProperties(OxyPlot.Series.Series series)
        {
            base.SynchronizeProperties(series);
            var s = (OxyPlot.Series.BarSeriesBase)series;
            s.ItemsSource = this.ItemsSource;
            s.ValueField = this.ValueField;
            s.IsStacked = this.IsStacked;
            s.FillColor = this.FillColor.ToOxyColor();
        }
    }

    /// <summary>
    /// WPF element of a column series (vertical bars).
    /// </summary>
    public class ColumnSeries : BarSeriesBase
    {
        public ColumnSeries()
        {
            this.InternalSeries = new OxyPlot.Series.ColumnSeries();
        }
    }

    /// <summary>
    /// WPF element of a bar series (horizontal bars).
    /// </summary>
    public class BarSeries : BarSeriesBase
    {
        public BarSeries()
        {
            this.InternalSeries = new OxyPlot.Series.BarSeries();
        }
    }
}
