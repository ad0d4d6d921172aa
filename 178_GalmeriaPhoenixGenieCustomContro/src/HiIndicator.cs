/*
 * Lookless control whose appearance comes from a default style, and which exposes an image, a
 * side, a size, a side-indicator switch and a ghost flag. None of these properties has a change
 * callback, so the style or template alone decides how they show.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Galmeria.Phoenix.GenieCustomControls
{
    public class HiIndicator : Control
    {
        public static readonly DependencyProperty HiImageProperty =
            DependencyProperty.Register("HiImage", typeof(ImageSource), typeof(HiIndicator), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Defaults to StrictSide.Left.
        /// </summary>
        public static readonly DependencyProperty SideIndicatorProperty =
            DependencyProperty.Register("SideIndicator", typeof(StrictSide), typeof(HiIndicator), new FrameworkPropertyMetadata(StrictSide.Left));

        /// <summary>
        /// Defaults to HiIndicatorSize.M.
        /// </summary>
        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register("Size", typeof(HiIndicatorSize), typeof(HiIndicator), new PropertyMetadata(HiIndicatorSize.M));

        /// <summary>
        /// Defaults to true, so the side indicator is on unless a user turns it off.
        /// </summary>
        public static readonly DependencyProperty ShowSideIndicatorProperty =
            DependencyProperty.Register("ShowSideIndicator", typeof(bool), typeof(HiIndicator), new PropertyMetadata(true));

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly DependencyProperty GhostProperty =
            DependencyProperty.Register("Ghost", typeof(bool), typeof(HiIndicator), new PropertyMetadata(false));

        /// <summary>
        /// Makes WPF look up the theme style keyed by the HiIndicator type; without it the control
        /// would use Control's style and have no template.
        /// </summary>
        static HiIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HiIndicator), new FrameworkPropertyMetadata(typeof(HiIndicator)));
        }

        public ImageSource HiImage
        {
            get => (ImageSource)GetValue(HiImageProperty);
            set => SetValue(HiImageProperty, value);
        }

        public StrictSide SideIndicator
        {
            get => (StrictSide)GetValue(SideIndicatorProperty);
            set => SetValue(SideIndicatorProperty, value);
        }

        public HiIndicatorSize Size
        {
            get => (HiIndicatorSize)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        public bool ShowSideIndicator
        {
            get => (bool)GetValue(ShowSideIndicatorProperty);
            set => SetValue(ShowSideIndicatorProperty, value);
        }

        public bool Ghost
        {
            get => (bool)GetValue(GhostProperty);
            set => SetValue(GhostProperty, value);
        }
    }
}
