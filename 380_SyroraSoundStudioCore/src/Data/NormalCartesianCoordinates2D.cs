namespace Syrora.SoundStudio.Data
{
    /// <summary>
    /// Cartesian coordinates: X to the right of the listener, Y in front of the listener.
    /// </summary>
    public sealed class NormalCartesianCoordinates2D : BaseCoordinates2D, ICartesianCoordinates2D
    {
        public NormalCartesianCoordinates2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public NormalCartesianCoordinates2D(BaseCoordinates2D coordinates)
            : this(coordinates.NormalX, coordinates.NormalY)
        {
        }

        public double X { get; }

        public double Y { get; }

        internal override double NormalX => X;

        internal override double NormalY => Y;
    }
}
