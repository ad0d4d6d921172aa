using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Represents a cartesian coordinate.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    public struct Point : IEquatable<Point>
    {
        /// <summary>
        /// This is the equality tolerance for each coordinate. The comparison is strict, so a
        /// difference must be below 0.001.
        /// </summary>
        private const double Precision = 0.001;

        /// <summary>
        /// Gets or sets the x cartesian coordinate.
        /// </summary>
        [DataMember(Order = 10)]
        public double X { get; set; }

        /// <summary>
        /// Gets or sets the y cartesian coordinate.
        /// </summary>
        [DataMember(Order = 20)]
        public double Y { get; set; }

        /// <summary>
        /// Copies this Point to a new instance.
        /// </summary>
        public Point Copy()
        {
            return new Point { X = X, Y = Y };
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The int casts truncate toward zero. For example, X 2.7 and Y 1.2 give (1*397)^2 =
            // 399.
            return ((int)Y * 397) ^ (int)X;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Boxed values of any other type return false.
            return obj is Point && Equals((Point)obj);
        }

        /// <summary>
        /// Checks whether this Point is equal to the other one.
        /// </summary>
        /// <param name="other">The other Point to compare with this one.</param>
        /// <returns>True if both Points are equal, false otherwise.</returns>
        public bool Equals(Point other)
        {
            // Each axis is checked separately, so (1.0, 2.0) equals (1.0005, 2.0) but not (1.002,
            // 2.0). A NaN coordinate never equals anything, itself included, because every
            // comparison with NaN is false.
            return Math.Abs(Y - other.Y) < Precision && Math.Abs(X - other.X) < Precision;
        }

        /// <summary>Compares two Point values to check equality.</summary>
        /// <param name="point1">The Point on the left side of the operator.</param>
        /// <param name="point2">The Point on the right side of the operator.</param>
        /// <returns>True if the two Point values are equal; false otherwise.</returns>
        public static bool operator ==(Point point1, Point point2)
        {
            // Both operators go through Equals, so they apply the same tolerance.
            return point1.Equals(point2);
        }

        /// <summary>Compares two Point values to check for inequality.</summary>
        /// <param name="point1">The Point on the left side of the operator.</param>
        /// <param name="point2">The Point on the right side of the operator.</param>
        /// <returns>True if the two Point values are not equal; false otherwise.</returns>
        public static bool operator !=(Point point1, Point point2)
        {
            return !point1.Equals(point2);
        }
    }
}
