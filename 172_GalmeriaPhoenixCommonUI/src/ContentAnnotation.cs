/*
 * Places arbitrary WPF content, shown through an optional DataTemplate, on a plot as an
 * annotation. The WPF-side ContentAnnotation stores position, size and content as properties. In
 * SynchronizeProperties it turns X, Y, Width and Height into PlotLength values that share one
 * LengthUnit, then copies everything onto its ContentAnnotationImplementation, which does the
 * drawing. CreateModel synchronizes first, so the returned model reflects the current property
 * values.
 */
using System.Windows;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Wpf;

namespace Galmeria.Phoenix.CommonUI
{
    [System.Windows.Markup.ContentProperty("Content")]
    public class ContentAnnotation : OxyPlot.Wpf.ShapeAnnotation
    {
        /// <summary>
        /// Content and ContentTemplate register AppearanceChanged, while X, Y and LengthUnit are
        /// registered without a callback.
        /// </summary>
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(ContentAnnotation), new PropertyMetadata(null, AppearanceChanged));

        public static readonly DependencyProperty ContentTemplateProperty =
            DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentAnnotation), new PropertyMetadata(null, AppearanceChanged));

        public static readonly DependencyProperty XProperty =
            DependencyProperty.Register("X", typeof(double), typeof(ContentAnnotation), new PropertyMetadata(0.0));

        public static readonly DependencyProperty YProperty =
            DependencyProperty.Register("Y", typeof(double), typeof(ContentAnnotation), new PropertyMetadata(0.0));

        public static readonly DependencyProperty LengthUnitProperty =
            DependencyProperty.Register("LengthUnit", typeof(PlotLengthUnit), typeof(ContentAnnotation), new PropertyMetadata(PlotLengthUnit.Data));

        /// <summary>
        /// The constructor's values override the registered defaults: the box covers the whole plot
        /// area (origin 0,0, size 1 by 1) in RelativeToPlotArea units rather than Data.
        /// </summary>
        public ContentAnnotation()
        {
            X = 0;
            Y = 0;
            Width = 1;
            Height = 1;
            LengthUnit = PlotLengthUnit.RelativeToPlotArea;
            InternalAnnotation = new ContentAnnotationImplementation();
        }
        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public DataTemplate ContentTemplate
        {
            get
            {
                return (System.Windows.DataTemplate)GetValue(ContentTemplateProperty);
            }
            set
            {
                SetValue(ContentTemplateProperty, value);
            }
        }

        public double X
        {
            get { return (double)GetValue(XProperty); }
            set { SetValue(XProperty, value); }
        }

        public double Y
        {
            get { return (double)GetValue(YProperty); }
            set { SetValue(YProperty, value); }
        }

        public PlotLengthUnit LengthUnit
        {
            get { return (PlotLengthUnit)GetValue(LengthUnitProperty); }
            set { SetValue(LengthUnitProperty, value); }
        }

        /// <summary>
        /// Creates the model.
        /// </summary>
        /// <returns>
        /// The Annotation Model. 
        /// </returns>
        public override OxyPlot.Annotations.Annotation CreateModel()
        {
            SynchronizeProperties();
            return InternalAnnotation;
        }

        /// <summary>
        /// Synchronizes the properties.
        /// </summary>
        public override void SynchronizeProperties()
        {
            base.SynchronizeProperties();
            var annotation = (ContentAnnotationImplementation)InternalAnnotation;
            // One unit applies to all four lengths; e.g. X 0.25 and Width 0.5 relative to the plot
            // area place the content a quarter of the way in and make it half the area wide.
            annotation.X = new PlotLength(X, LengthUnit);
            annotation.Y = new PlotLength(Y, LengthUnit);
            annotation.Width = new PlotLength(Width, LengthUnit);
            annotation.Height = new PlotLength(Height, LengthUnit);
            annotation.Content = Content;
            annotation.ContentTemplate = ContentTemplate;
        }
        /// <summary>
        /// Invokes the AppearanceChanged callback directly with empty event arguments, taking the
        /// same path as a change to Content or ContentTemplate without setting any property.
        /// </summary>
        public void Update()
        {
            ContentAnnotation.AppearanceChanged(this, new DependencyPropertyChangedEventArgs());
        }
    }
}
