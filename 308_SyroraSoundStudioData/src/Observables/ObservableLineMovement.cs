/*
 * Moves a point back and forth along a straight segment towards an editable end point, with both
 * ends in polar coordinates and angles in degrees. The start is fixed at construction and the end
 * starts equal to it. That gives a zero path length, so the point stays put until EndCoordinates
 * is set.
 */
using System;

using ReactiveUI;

using Point2D = System.Tuple<double, double>;

namespace Syrora.SoundStudio.Data.Observables
{
    /// <summary>
    /// In most cases it is easier, simpler and faster to use <c>ObservableLineMovement static methods</c>
    /// to create and initialize various objects.
    /// </summary>
    public sealed class ObservableLineMovement : ObservableMovementBase, ILineMovement
    {
        private readonly PolarHCPCoordinates2D startCoordinates;
        private PolarHCPCoordinates2D endCoordinates;

        private int speed;
        private double pathLength;

        internal ObservableLineMovement(PolarHCPCoordinates2D startCoordinates)
        {
            this.startCoordinates = startCoordinates;
            // Goes through the setter so pathLength is computed. A new object is not yet tracking
            // changes, so this does not mark it dirty.
            EndCoordinates = startCoordinates;
        }

        public override bool CanReposition => false;

        public override int Speed
        {
            get { return speed; }
            set { this.SetPropertyWithImpactOnDirty(ref speed, value); }
        }

        public PolarHCPCoordinates2D EndCoordinates
        {
            get { return endCoordinates; }
            set
            {
                this.SetPropertyWithImpactOnDirty(ref endCoordinates, value);
                // Path length is measured from the fixed start, not from the startingPoint later
                // passed to CalculateLocation.
                pathLength = PointDistance(startCoordinates, endCoordinates);
            }
        }

        public override PolarHCPCoordinates2D CalculateLocation(PolarHCPCoordinates2D startingPoint, double timeMoment, double totalTime)
        {
            if (Speed == 0 || pathLength < double.Epsilon || totalTime == 0d)
            {
                return startingPoint;
            }

            // Folds the cycle fraction into an out-and-back ramp, then scales it to a distance.
            // For example 0.75 becomes 1.5, then 0.5, which is halfway back.
            var position = CalculatePosition(Speed, timeMoment, totalTime) * 2d;
            position = position > 1d ? 2d - position : position;
            position *= pathLength;

            var half = PointDistance(startingPoint, endCoordinates);
            // The travelled distance is capped at the end point when it exceeds the distance from
            // startingPoint to the end.
            return half < position ? endCoordinates : CalculatePointOnSegment(startingPoint, endCoordinates, position);
        }

        public override ObservableMovementBase Clone()
        {
            return new ObservableLineMovement(startCoordinates)
            {
                EndCoordinates = EndCoordinates,
                Speed = Speed
            };
        }

        private PolarHCPCoordinates2D CalculatePointOnSegment(IPolarCoordinates2D point1, IPolarCoordinates2D point2, double position)
        {
            var p1 = new NormalCartesianCoordinates2D(new PolarHCPCoordinates2D(point1));
            var p2 = new NormalCartesianCoordinates2D(new PolarHCPCoordinates2D(point2));

            var vectorX = p2.X - p1.X;
            var vectorY = p2.Y - p1.Y;

            var length = Math.Sqrt((vectorX * vectorX) + (vectorY * vectorY));

            if (length < double.Epsilon) // Zero-length segment
            {
                return new PolarHCPCoordinates2D(point1);
            }

            // Scales the direction vector to the requested distance. From (0,0) to (3,4), length
            // 5, a position of 2.5 gives m = 0.5 and the point (1.5, 2).
            var m = position / length;
            return new PolarHCPCoordinates2D(new NormalCartesianCoordinates2D(p1.X + (vectorX * m), p1.Y + (vectorY * m)));
        }

        private double PointDistance(IPolarCoordinates2D point1, IPolarCoordinates2D point2)
        {
            if (point1 == null || point2 == null)
            {
                return 0;
            }

            // Law of cosines on the two radii. Radii 3 and 4 with a 90 degree angle difference
            // give sqrt(9 + 16) = 5.
            return Math.Sqrt(point1.Distance * point1.Distance + point2.Distance *
                                    point2.Distance - (2 * point1.Distance * point2.Distance * Math.Cos(((point1.Angle - point2.Angle) * Math.PI) / 180)));
        }
    }
}
