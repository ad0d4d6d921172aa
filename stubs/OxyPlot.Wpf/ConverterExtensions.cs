// Stand-in for OxyPlot.Wpf (not served here): the colour conversion between WPF and OxyPlot.
namespace OxyPlot.Wpf
{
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
    }
}
