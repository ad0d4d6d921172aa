// Stand-in for OxyPlot.Wpf (not served here): the WPF elements wrapping OxyPlot annotations.
namespace OxyPlot.Wpf
{
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// WPF element of an annotation: its properties are copied to the wrapped <see cref="InternalAnnotation"/>
    /// when the plot model is built (<see cref="CreateModel"/>).
    /// </summary>
    public abstract class Annotation : FrameworkElement
    {
        /// <summary>Gets or sets the OxyPlot annotation this element wraps.</summary>
        public OxyPlot.Annotations.Annotation InternalAnnotation { get; protected set; }

        /// <summary>Creates (synchronizes) the OxyPlot annotation.</summary>
        public abstract OxyPlot.Annotations.Annotation CreateModel();

        /// <summary>Copies the element's properties to the annotation.</summary>
        public virtual void SynchronizeProperties()
        {
        }

        /// <summary>Tells the plot holding this element that its look changed.</summary>
        protected static void AppearanceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (((Annotation)d).Parent as IPlot)?.ElementAppearanceChanged(d);
        }

        /// <summary>Tells the plot holding this element that its data changed.</summary>
        protected static void DataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (((Annotation)d).Parent as IPlot)?.ElementDataChanged(d);
        }
    }

    /// <summary>
    /// Annotation drawn as a path (line, polyline).
    /// </summary>
    public abstract class PathAnnotation : Annotation
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            "Color", typeof(Color), typeof(PathAnnotation), new PropertyMetadata(Colors.Blue, AppearanceChanged));

        public static readonly DependencyProperty LineStyleProperty = DependencyProperty.Register(
            "LineStyle", typeof(LineStyle), typeof(PathAnnotation), new PropertyMetadata(LineStyle.Dash, AppearanceChanged));

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
            "StrokeThickness", typeof(double), typeof(PathAnnotation), new PropertyMetadata(1.0, AppearanceChanged));

        public Color Color
        {
            get { return (Color)this.GetValue(ColorProperty); }
            set { this.SetValue(ColorProperty, value); }
        }

        public LineStyle LineStyle
        {
            get { return (LineStyle)this.GetValue(LineStyleProperty); }
            set { this.SetValue(LineStyleProperty, value); }
        }

        public double StrokeThickness
        {
            get { return (double)this.GetValue(StrokeThicknessProperty); }
            set { this.SetValue(StrokeThicknessProperty, value); }
        }

        public override void SynchronizeProperties()
        {
            base.SynchronizeProperties();
            var a = (OxyPlot.Annotations.PathAnnotation)this.InternalAnnotation;
            a.Color = this.Color.ToOxyColor();
            a.LineStyle = this.LineStyle;
            a.StrokeThickness = this.StrokeThickness;
        }
    }

    /// <summary>
    /// WPF element of a horizontal, vertical or linear line annotation.
    /// </summary>
    public class LineAnnotation : PathAnnotation
    {
        public LineAnnotation()
        {
            this.InternalAnnotation = new OxyPlot.Annotations.LineAnnotation();
        }

        public override OxyPlot.Annotations.Annotation CreateModel()
        {
            this.SynchronizeProperties();
            return this.InternalAnnotation;
        }
    }
}
