// Stand-in for OxyPlot.Wpf (not served here): the colour conversion between WPF and OxyPlot.
namespace OxyPlot.Wpf
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Conversions between WPF and OxyPlot types.
    /// </summary>
    public static class ConverterExtensions
    {
        /// <summary>The WPF colour standing for OxyPlot's automatic colour (<see cref="OxyColors.Automatic"/>).</summary>
        public static readonly Color Automatic = Color.FromArgb(0, 0, 0, 1);

        public static OxyColor ToOxyColor(this Color color)
        {
            return OxyColor.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>The WPF brush of an OxyPlot colour (null for an invisible colour).</summary>
        public static Brush ToBrush(this OxyColor color)
        {
            return color.IsInvisible() ? null : new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));
        }

        public static ScreenPoint ToScreenPoint(this Point point)
        {
            return new ScreenPoint(point.X, point.Y);
        }

        public static OxyTouchEventArgs ToTouchEventArgs(this ManipulationStartedEventArgs e, UIElement relativeTo)
        {
            return new OxyTouchEventArgs { Position = e.ManipulationOrigin.ToScreenPoint(), DeltaTranslation = new ScreenVector(0, 0), DeltaScale = new ScreenVector(1, 1) };
        }

        public static OxyTouchEventArgs ToTouchEventArgs(this ManipulationDeltaEventArgs e, UIElement relativeTo)
        {
            return new OxyTouchEventArgs
            {
                Position = e.ManipulationOrigin.ToScreenPoint(),
                DeltaTranslation = new ScreenVector(e.DeltaManipulation.Translation.X, e.DeltaManipulation.Translation.Y),
                DeltaScale = new ScreenVector(e.DeltaManipulation.Scale.X, e.DeltaManipulation.Scale.Y),
            };
        }

        public static OxyTouchEventArgs ToTouchEventArgs(this ManipulationCompletedEventArgs e, UIElement relativeTo)
        {
            return new OxyTouchEventArgs { Position = e.ManipulationOrigin.ToScreenPoint(), DeltaTranslation = new ScreenVector(0, 0), DeltaScale = new ScreenVector(1, 1) };
        }
    }
}
