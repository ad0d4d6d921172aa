/*
 * Finds an offset from an original position, as long as placementOffset, that does not come closer
 * than that length to any added position and does not leave a circle of radius sceneSize centred
 * at the origin. Circle.Intersect turns each obstacle into an arc of blocked angles on the
 * placement circle. AddAngleRange merges overlapping arcs into ranges, and FindFreeSpot checks the
 * angle of placementOffset against them. Positions must be added before FindFreeSpot is called,
 * and ranges is not cleared between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor
{
    class DuplicatePositionCalculator
    {
        /// <summary>
        /// An arc of angles in radians running upward from Start to End. When End &lt;= Start the
        /// arc wraps through zero, and Start == End means the whole circle, since InRange then
        /// accepts every angle.
        /// </summary>
        internal class AngleRange
        {
            public double End { get; set; }
            public double Start { get; set; }

            public AngleRange(double angle1, double angle2)
            {
                // C# % keeps the sign of the dividend, so the result lies in [0, Tau) only for
                // non-negative input. The angles built in this file lie in [π, 3π].
                Start = angle1 % Tau;
                End = angle2 % Tau;

            }
            public bool IsFullCircle
            {
                get { return Start == End; }
            }

            private bool IsInverse
            {
                get { return End <= Start; }
            }

            public bool InRange(double angle)
            {
                angle = angle % Tau;
                if (IsInverse)
                {
                    return angle >= Start || angle <= End;
                }

                return angle >= Start && angle <= End;
            }

            public bool Contains(AngleRange range)
            {
                return InRange(range.Start) && InRange(range.End) && IsInverse == range.IsInverse;
            }

            /// <summary>
            /// Both ends of range lie inside this arc but the two arcs wrap differently, so
            /// together they cover the whole circle.
            /// </summary>
            public bool InverseContains(AngleRange range)
            {
                return InRange(range.Start) && InRange(range.End) && IsInverse != range.IsInverse;
            }
        }

        internal class Circle
        {
            private readonly Vector center;
            private readonly double radius;
            private const double MinIntersectionDistance = 0.005;

            public Circle(Vector center, double radius)
            {
                this.center = center;
                this.radius = radius;
            }

            /// <summary>
            /// Returns the arc of this circle that runs through the direction of the other centre,
            /// as angles about this centre, or null when the circles do not cross. Example: centres
            /// (0,0) and (1,0), both with radius 1, give dist 1, a 0.5, h ≈ 0.866 and points (0.5,
            /// ±0.866). The angles are then 5π/3 and π/3, so the arc wraps through 0, the direction
            /// of (1,0).
            /// </summary>
            public AngleRange Intersect(Circle other)
            {

                var d = other.center - center;
                double dist = d.Length;

                // dist divides a, toPt2 and orthogonal below, so centres closer than
                // MinIntersectionDistance give no arc.
                if (dist < MinIntersectionDistance )
                    return null;
                if (dist >= radius + other.radius)
                    return null; // no solutions, the circles separate from each other
                if (dist <= Math.Abs(radius - other.radius))
                    return null; // no solutions because one circle is contained within the other
                

                var r0 = radius;
                var x0 = center.X;
                var y0 = center.Y;

                var r1 = other.radius;
                var x1 = other.center.X;
                var y1 = other.center.Y;


                /* 'point 2' is the point where the line through the circle
                 * intersection points crosses the line between the circle
                 * centers.  
                 */

                /* Determine the distance from point 0 to point 2. */
                var a = ((dist * dist) + (r0 * r0) - (r1 * r1)) / (2.0 * dist);

                var h = Math.Sqrt((r0 * r0) - (a * a));

                var toPt2 = (d * a) / dist;

                var orthogonal = new Vector(y0 - y1, x1 - x0)*h/dist;

                var intersection1 = toPt2 + orthogonal;
                var intersection2 = toPt2 - orthogonal;

                // The intersection points are offsets from this centre. Tau minus atan2 measures
                // their angle in the opposite turning sense, and FindFreeSpot turns it back with
                // cos and minus sin.
                var angle1 = (Tau - Math.Atan2(intersection1.Y, intersection1.X));
                var angle2 = (Tau - Math.Atan2(intersection2.Y, intersection2.X));
                return new AngleRange(angle1, angle2);
            }
        }

        private const double Tau = 2*Math.PI;
        
        private readonly Vector originalPosition;
        private readonly List<Vector> otherPositions = new List<Vector>();
        private readonly List<AngleRange> ranges = new List<AngleRange>();
        private readonly double sceneSize;
        private Vector placementOffset;

        public DuplicatePositionCalculator(Vector originalPosition, Vector placementOffset, double sceneSize)
        {
            this.originalPosition = originalPosition;
            this.placementOffset = placementOffset;
            this.sceneSize = sceneSize;
        }

        public void AddPosition(Vector vector)
        {
            otherPositions.Add(vector);
        }

        public Vector? FindFreeSpot()
        {
            var placeDistance = placementOffset.Length;
            var circle = new Circle(originalPosition, placeDistance);
            var sceneCircle = new Circle(new Vector(0, 0), sceneSize);
            AngleRange intersectionSceneRange = circle.Intersect(sceneCircle);
            if (intersectionSceneRange != null)
            {
                // Start and End are swapped so that the blocked arc is the one facing away from
                // the scene centre, which is the part of the placement circle outside the scene.
                var sceneAngleIsRange =
                    new AngleRange(intersectionSceneRange.End, intersectionSceneRange.Start);
                AddAngleRange(sceneAngleIsRange);
            }

            foreach (Circle otherCircle in otherPositions.Select(position => new Circle(position, placeDistance)))
            {
                var intersectionRange = circle.Intersect(otherCircle);
                if (intersectionRange == null)
                    continue;

                AddAngleRange(intersectionRange);
            }
            // Uses the same angle convention as Intersect. Offset (1,0) gives Tau % Tau = 0, and
            // offset (0,1) gives 3π/2, which the cos and minus-sin step below maps back to (0,1).
            var placementAngle = (Tau - Math.Atan2(placementOffset.Y, placementOffset.X)) % Tau;
            var availableRange =
                ranges.FirstOrDefault(r => r.InRange(placementAngle));
            // No merged arc covers the wanted angle, so the requested offset is free.
            if (availableRange == null)
                return placementOffset;

            if (availableRange.IsFullCircle)
                return null;

            // Places the point at the End edge of the blocking arc, at distance placeDistance.
            var posX = placeDistance * Math.Cos(availableRange.End);
            var posY = -placeDistance * Math.Sin(availableRange.End);
            return new Vector(posX, posY);
        }

        /// <summary>
        /// Merges toAdd into ranges. toAdd is dropped if an arc already covers it, removes the arcs
        /// it covers, grows over arcs that overlap either of its ends, and becomes a full circle
        /// when the two arcs together cover it.
        /// </summary>
        private void AddAngleRange(AngleRange toAdd)
        {
            if (ranges.Count == 0)
            {
                ranges.Add(toAdd);
                return;
            }

            var toRemove = new List<AngleRange>();
            foreach (var range in ranges)
            {
                if (range.Contains(toAdd))
                {
                    return;
                }
                
                if (toAdd.Contains(range))
                {
                    toRemove.Add(range);
                }
                else if (toAdd.InverseContains(range))
                {
                    toAdd.End = toAdd.Start;
                    toRemove.Add(range);
                }
                else if (toAdd.InRange(range.Start))
                {
                    // range.Start lies inside toAdd, so toAdd is extended to range.End. toAdd
                    // keeps changing as the loop runs, so later tests use the grown arc.
                    toAdd.End = range.End;
                    toRemove.Add(range);
                }

                else if (toAdd.InRange(range.End))
                {
                    toAdd.Start = range.Start;
                    toRemove.Add(range);
                }
            }

            foreach (var range in toRemove)
            {
                ranges.Remove(range);
            }
            ranges.Add(toAdd);
        }
    }
}
