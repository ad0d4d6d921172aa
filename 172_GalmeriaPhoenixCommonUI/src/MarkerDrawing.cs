using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Pairs a marker element with the optional point that should land on the marker's chart
    /// position.
    /// </summary>
    public class MarkerDrawing
    {
        /// <summary>
        /// With a 10 by 10 marker, a hotspot of (5, 5) centres it.
        /// </summary>
        public MarkerDrawing(UIElement marker, Point? hotSpot)
        {
            Marker = marker;
            HotSpot = hotSpot;
        }

        public UIElement Marker { get; }

        /// <summary>
        /// The center of the user's interest in <see cref="Marker"/>.
        /// The <see cref="Marker"/> needs to be inserted into a specific position in the chart.
        /// WPF will position <see cref="Marker"/> as if <see cref="HotSpot"/> was located at the top left corner.
        /// So to adjust the required position to center <see cref="Marker"/> on the required position
        /// determined in <see cref="MarkerSeriesImplementation"/>, provide the center of <see cref="Marker"/> here.
        /// </summary>
        public Point? HotSpot { get; }
    }
}
