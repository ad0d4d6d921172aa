namespace Syrora.SoundStudio.Data
{
    /// <summary>
    /// A stored polar position: distance in metres and angle in degrees.
    /// </summary>
    public sealed class PolarPoint : IPolarCoordinates2D
    {
        public PolarPoint(double distance, double angle)
        {
            Distance = distance;
            Angle = angle;
        }

        public double Distance { get; }

        public double Angle { get; }
    }
}
