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

        public LineSeries()
        {
            this.InternalSeries = new OxyPlot.Series.LineSeries();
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
        }
    }
}
