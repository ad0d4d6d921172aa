/*
 * Converts between head-centred polar form and the common cartesian form. Sine gives X and cosine
 * gives Y, so 0° points in front and angles grow clockwise toward +X.
 */
using System;

namespace Syrora.SoundStudio.Data
{
    /// <summary>
    /// Head-centred polar coordinates: distance from the listener in metres and angle in degrees
    /// (0 = in front, growing clockwise, in the range [0, 360)).
    /// </summary>
    public sealed class PolarHCPCoordinates2D : BaseCoordinates2D, IPolarCoordinates2D
    {
        public PolarHCPCoordinates2D(double distance, double angle)
        {
            Distance = distance;
            Angle = NormalizeAngle(angle);
        }

        public PolarHCPCoordinates2D(IPolarCoordinates2D coordinates)
            : this(coordinates.Distance, coordinates.Angle)
        {
        }

        public PolarHCPCoordinates2D(BaseCoordinates2D coordinates)
        {
            var x = coordinates.NormalX;
            var y = coordinates.NormalY;
            Distance = Math.Sqrt((x * x) + (y * y));
            // Atan2(x, y), rather than (y, x), measures from the front axis: x=1, y=0 gives 90°,
            // and x=-1, y=0 gives -90°, which becomes 270°.
            Angle = NormalizeAngle(Math.Atan2(x, y) * 180.0 / Math.PI);
        }

        public double Distance { get; }

        public double Angle { get; }

        public AngleUnit AngleUnit => AngleUnit.Degrees;

        internal override double NormalX => Distance * Math.Sin(Angle * Math.PI / 180.0);

        internal override double NormalY => Distance * Math.Cos(Angle * Math.PI / 180.0);

        private static double NormalizeAngle(double angle)
        {
            // C# % keeps the sign of the dividend, so -450 becomes -90 and then 270; 720 becomes
            // 0.
            angle %= 360.0;
            return angle < 0 ? angle + 360.0 : angle;
        }
    }
}
