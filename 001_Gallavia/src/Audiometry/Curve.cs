/*
 * Base for frequency/level curves. The constructor reorders the given points into the order of a
 * frequency list and drops points at frequencies not in that list. ToString joins the points with
 * spaces.
 */
using System;
using System.Collections.Generic;

namespace Gallavia.Audiometry
{
    public abstract class Curve : ICurve
    {
        protected List<IFrequency> _frequencies;
        protected List<IPoint> _points;
        protected bool _useSession = false;

        public List<IPoint> points { get { return _points; } }

        public override String ToString()
        {
            String s = "";

            foreach(Point point in _points)
            {
                // No separator before the first point; an empty curve prints an empty string.
                s += (s.Equals("") ? "" : " ") + point.ToString();
            }

            return s;
        }

        protected Curve(List<IPoint> points, List<IFrequency> frequencies)
            : this(points, frequencies, false)
        {
        }

        protected Curve(List<IPoint> points, List<IFrequency> frequencies, bool isDense)
        {
            _frequencies = frequencies;

            _points = new List<IPoint>();

            // Frequencies are matched by reference, so points must use the shared Frequency
            // instances.
            foreach(Frequency frequency in frequencies)
            {
                bool duplicate = false;

                foreach(Point point in points)
                {
                    if (point.frequency == frequency)
                    {
                        // A second point at the same frequency throws ArgumentException naming
                        // that frequency.
                        if (duplicate)
                            throw new ArgumentException(String.Format("Duplicate frequency ({0}) in Curve constructor", point.frequency.ToString()), "points");

                        _points.Add(point);
                        duplicate = true;
                    }
                }
            }
        }
    }
}
