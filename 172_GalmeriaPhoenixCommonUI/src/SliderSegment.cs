using System.Windows;
using System.Windows.Media;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Used to describe SliderBar segment 
    /// It stores width of segment, fill color... 
    /// </summary>
    public class SliderSegment : DependencyObject
    {
        /// <summary>
        /// DependencyProperty for Width proper
        /// </summary>
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register("Width", typeof(double), 
                typeof(SliderSegment));
        /// <summary>
        /// DependencyProperty for Fill property
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Brush),
                typeof(SliderSegment));
        /// <summary>
        /// DependencyProperty for FloatingLabelTextBrush  
        /// </summary>
        public static readonly DependencyProperty FloatingLabelTextBrushProperty =
            DependencyProperty.Register("FloatingLabelTextBrush", typeof(Brush),
                typeof(SliderSegment));
        /// <summary>
        /// property for segment width
        /// </summary>
        public double Width
        {
            // No default is registered, so an unset Width reads as 0.0 and the cast never sees
            // null. As with any DependencyObject, reads and writes must come from the thread that
            // created the segment.
            get => (double)GetValue(WidthProperty);
            set => SetValue(WidthProperty, value);
        }
        /// <summary>
        /// property for segment fill color  
        /// </summary>
        public Brush Fill
        {
            // No default is registered, so Fill reads as null until it is set, and consumers must
            // allow for a segment with no brush.
            get => (Brush)GetValue(FillProperty);
            set => SetValue(FillProperty, value);
        }
        /// <summary>
        /// property for floating label text brush  
        /// </summary>
        public Brush FloatingLabelTextBrush
        {
            // Also null until set, because the registration gives no default brush.
            get => (Brush)GetValue(FloatingLabelTextBrushProperty);
            set => SetValue(FloatingLabelTextBrushProperty, value);
        }
    }
}
