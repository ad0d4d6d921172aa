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
        public static readonly DependencyProperty LayerProperty = DependencyProperty.Register(
            "Layer", typeof(OxyPlot.Annotations.AnnotationLayer), typeof(Annotation), new PropertyMetadata(OxyPlot.Annotations.AnnotationLayer.AboveSeries, AppearanceChanged));

        /// <summary>Gets or sets the layer the annotation is drawn in.</summary>
        public OxyPlot.Annotations.AnnotationLayer Layer
        {
            get { return (OxyPlot.Annotations.AnnotationLayer)this.GetValue(LayerProperty); }
            set { this.SetValue(LayerProperty, value); }
        }

        /// <summary>Gets or sets the OxyPlot annotation this element wraps.</summary>
        public OxyPlot.Annotations.Annotation InternalAnnotation { get; protected set; }

        /// <summary>Creates (synchronizes) the OxyPlot annotation.</summary>
        public abstract OxyPlot.Annotations.Annotation CreateModel();

        /// <summary>Copies the element's properties to the annotation.</summary>
        public virtual void SynchronizeProperties()
        {
            // Only the layer is copied in this stub. The OxyPlot.Wpf annotation also has axis-key
            // properties (XAxisKey, YAxisKey) and copies them to the wrapped annotation, so
            // annotations here always use the model's default axes.
            this.InternalAnnotation.Layer = this.Layer;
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
            // Only color, line style and thickness are copied in this stub. In OxyPlot.Wpf a path
            // annotation also carries text settings (text, text color, text position and the like)
            // and copies them here.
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
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register(
            "Type", typeof(OxyPlot.Annotations.LineAnnotationType), typeof(LineAnnotation), new PropertyMetadata(OxyPlot.Annotations.LineAnnotationType.LinearEquation, DataChanged));

        public static readonly DependencyProperty XProperty = DependencyProperty.Register(
            "X", typeof(double), typeof(LineAnnotation), new PropertyMetadata(0.0, DataChanged));

        public static readonly DependencyProperty YProperty = DependencyProperty.Register(
            "Y", typeof(double), typeof(LineAnnotation), new PropertyMetadata(0.0, DataChanged));

        public LineAnnotation()
        {
            this.InternalAnnotation = new OxyPlot.Annotations.LineAnnotation();
        }

        public OxyPlot.Annotations.LineAnnotationType Type
        {
            get { return (OxyPlot.Annotations.LineAnnotationType)this.GetValue(TypeProperty); }
            set { this.SetValue(TypeProperty, value); }
        }

        public double X
        {
            get { return (double)this.GetValue(XProperty); }
            set { this.SetValue(XProperty, value); }
        }

        public double Y
        {
            get { return (double)this.GetValue(YProperty); }
            set { this.SetValue(YProperty, value); }
        }

        public override void SynchronizeProperties()
        {
            base.SynchronizeProperties();
            // This stub has no Slope or Intercept properties, unlike OxyPlot.Wpf's LineAnnotation,
            // which copies both. With the default LinearEquation type, the drawn line therefore
            // uses whatever slope and intercept the internal annotation already holds.
            var a = (OxyPlot.Annotations.LineAnnotation)this.InternalAnnotation;
            a.Type = this.Type;
            a.X = this.X;
            a.Y = this.Y;
        }

        public override OxyPlot.Annotations.Annotation CreateModel()
        {
            this.SynchronizeProperties();
            return this.InternalAnnotation;
        }
    }

    /// <summary>
    /// Annotation drawn as a filled shape.
    /// </summary>
    public abstract class ShapeAnnotation : Annotation
    {
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
            "Fill", typeof(Color), typeof(ShapeAnnotation), new PropertyMetadata(Colors.LightBlue, AppearanceChanged));

        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
            "Stroke", typeof(Color), typeof(ShapeAnnotation), new PropertyMetadata(Colors.Transparent, AppearanceChanged));

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
            "StrokeThickness", typeof(double), typeof(ShapeAnnotation), new PropertyMetadata(0.0, AppearanceChanged));

        public Color Fill
        {
            get { return (Color)this.GetValue(FillProperty); }
            set { this.SetValue(FillProperty, value); }
        }

        public Color Stroke
        {
            get { return (Color)this.GetValue(StrokeProperty); }
            set { this.SetValue(StrokeProperty, value); }
        }

        public double StrokeThickness
        {
            get { return (double)this.GetValue(StrokeThicknessProperty); }
            set { this.SetValue(StrokeThicknessProperty, value); }
        }

        public override void SynchronizeProperties()
        {
            base.SynchronizeProperties();
            var a = (OxyPlot.Annotations.ShapeAnnotation)this.InternalAnnotation;
            a.Fill = this.Fill.ToOxyColor();
            a.Stroke = this.Stroke.ToOxyColor();
            a.StrokeThickness = this.StrokeThickness;
        }
    }
}
