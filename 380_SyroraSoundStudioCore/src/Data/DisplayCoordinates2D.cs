namespace Syrora.SoundStudio.Data
{
    /// <summary>
    /// Cartesian coordinates as drawn on screen: X to the right, Y downwards (behind the listener).
    /// </summary>
    public sealed class DisplayCoordinates2D : BaseCoordinates2D, ICartesianCoordinates2D
    {
        public DisplayCoordinates2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public DisplayCoordinates2D(BaseCoordinates2D coordinates)
            : this(coordinates.NormalX, -coordinates.NormalY)
        {
        }

        public double X { get; }

        public double Y { get; }

        internal override double NormalX => X;

        internal override double NormalY => -Y;
    }
}
