// Stand-in for OxyPlot.Wpf (not served here): the WPF element wrapping an OxyPlot axis.
namespace OxyPlot.Wpf
{
    using System;
    using System.Windows;
    using OxyPlot.Axes;

    /// <summary>
    /// WPF element of an axis: its dependency properties are copied to the wrapped <see cref="InternalAxis"/>
    /// when the plot model is built (<see cref="CreateModel"/>).
    /// </summary>
    public abstract class Axis : FrameworkElement
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(double), typeof(Axis), new PropertyMetadata(double.NaN, DataChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(double), typeof(Axis), new PropertyMetadata(double.NaN, DataChanged));

        public static readonly DependencyProperty MajorStepProperty = DependencyProperty.Register(
            "MajorStep", typeof(double), typeof(Axis), new PropertyMetadata(double.NaN, AppearanceChanged));

        public static readonly DependencyProperty MinorStepProperty = DependencyProperty.Register(
            "MinorStep", typeof(double), typeof(Axis), new PropertyMetadata(double.NaN, AppearanceChanged));

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(Axis), new PropertyMetadata(null, AppearanceChanged));

        public static readonly DependencyProperty MinimumPaddingProperty = DependencyProperty.Register(
            "MinimumPadding", typeof(double), typeof(Axis), new PropertyMetadata(0.01, AppearanceChanged));

        public static readonly DependencyProperty MaximumPaddingProperty = DependencyProperty.Register(
            "MaximumPadding", typeof(double), typeof(Axis), new PropertyMetadata(0.01, AppearanceChanged));

        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            "Position", typeof(AxisPosition), typeof(Axis), new PropertyMetadata(AxisPosition.Left, AppearanceChanged));

        public static readonly DependencyProperty LabelFormatterProperty = DependencyProperty.Register(
            "LabelFormatter", typeof(Func<double, string>), typeof(Axis), new PropertyMetadata(null, AppearanceChanged));

        /// <summary>Gets or sets the OxyPlot axis this element wraps.</summary>
        public OxyPlot.Axes.Axis InternalAxis { get; protected set; }

        public double Minimum
        {
            get { return (double)this.GetValue(MinimumProperty); }
            set { this.SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)this.GetValue(MaximumProperty); }
            set { this.SetValue(MaximumProperty, value); }
        }

        public double MajorStep
        {
            get { return (double)this.GetValue(MajorStepProperty); }
            set { this.SetValue(MajorStepProperty, value); }
        }

        public double MinorStep
        {
            get { return (double)this.GetValue(MinorStepProperty); }
            set { this.SetValue(MinorStepProperty, value); }
        }

        public string Title
        {
            get { return (string)this.GetValue(TitleProperty); }
            set { this.SetValue(TitleProperty, value); }
        }

        public double MinimumPadding
        {
            get { return (double)this.GetValue(MinimumPaddingProperty); }
            set { this.SetValue(MinimumPaddingProperty, value); }
        }

        public double MaximumPadding
        {
            get { return (double)this.GetValue(MaximumPaddingProperty); }
            set { this.SetValue(MaximumPaddingProperty, value); }
        }

        public AxisPosition Position
        {
            get { return (AxisPosition)this.GetValue(PositionProperty); }
            set { this.SetValue(PositionProperty, value); }
        }

        public Func<double, string> LabelFormatter
        {
            get { return (Func<double, string>)this.GetValue(LabelFormatterProperty); }
            set { this.SetValue(LabelFormatterProperty, value); }
        }

        /// <summary>Creates (synchronizes) the OxyPlot axis.</summary>
        public abstract OxyPlot.Axes.Axis CreateModel();

        /// <summary>Tells the plot holding this element that its look changed.</summary>
        protected static void AppearanceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Axis)d).OnVisualChanged();
        }

        /// <summary>Tells the plot holding this element that its data changed.</summary>
        protected static void DataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Axis)d).OnDataChanged();
        }

        protected void OnVisualChanged()
        {
            (this.Parent as IPlot)?.ElementAppearanceChanged(this);
        }

        protected void OnDataChanged()
        {
            (this.Parent as IPlot)?.ElementDataChanged(this);
        }

        /// <summary>Copies the element's properties to the internal axis.</summary>
        protected virtual void SynchronizeProperties()
        {
            var a = this.InternalAxis;
            if (a == null)
            {
                return;
            }

            // Only these ten settings are copied in this stub. The OxyPlot.Wpf axis also copies
            // many others, such as its key, tick style, gridline styles and zoom and pan switches.
            // Any of those needed here must be set on InternalAxis directly.
            a.Minimum = this.Minimum;
            a.Maximum = this.Maximum;
            a.MajorStep = this.MajorStep;
            a.MinorStep = this.MinorStep;
            a.Title = this.Title;
            a.MinimumPadding = this.MinimumPadding;
            a.MaximumPadding = this.MaximumPadding;
            a.Position = this.Position;
            a.IsAxisVisible = this.Visibility == Visibility.Visible;
            a.LabelFormatter = this.LabelFormatter;
        }
    }

    /// <summary>
    /// WPF element of a linear axis.
    /// </summary>
    public class LinearAxis : Axis
    {
        public LinearAxis()
        {
            this.InternalAxis = new OxyPlot.Axes.LinearAxis();
        }

        public override OxyPlot.Axes.Axis CreateModel()
        {
            this.SynchronizeProperties();
            return this.InternalAxis;
        }
    }
}
