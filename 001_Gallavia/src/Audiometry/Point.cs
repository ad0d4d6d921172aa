/*
 * Immutable frequency/level pair, plus toPoints, which pairs level strings with frequencies by
 * position.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Gallavia.Audiometry
{
    public sealed class Point : IPoint
    {
        // underscore character is used if point is not defined
        public static readonly String UNDERSCORE = "_";

        private IFrequency _frequency;
        private float _db;

        public static List<IPoint> toPoints(List<IFrequency> frequencies, List<string> strings)
        {
            return toPoints(frequencies, strings, false);
        }

        /// <summary>
        /// Example with the wide audiogram list: ["10", "_", "20"] gives (250, 10) and (750, 20);
        /// the index still advances on a skipped string, so later values keep their position.
        /// </summary>
        public static List<IPoint> toPoints(List<IFrequency> frequencies, List<string> strings, bool isDense)
        {
            List<IPoint> points = new List<IPoint>();
            int index = 0;

            foreach(string s in strings)
            {
                try
                {
                    // Strings beyond the frequency count are ignored.
                    if (index >= frequencies.Count)
                        break;

                    // Invariant culture, so input must use a dot as the decimal separator.
                    points.Add(new Point(frequencies[index], Convert.ToSingle(s, CultureInfo.InvariantCulture)));
                }
                catch(Exception ex)
                {
                    // Parse failures rethrow, except for an underscore when not dense; in dense
                    // mode every string must parse.
                    if (isDense)
                        throw ex;
                    else if (!s.Equals(UNDERSCORE))
                        throw ex;
                }

                index++;
            }

            return points;
        }

        public IFrequency frequency { get { return _frequency; } }
        public float dB { get { return _db; } }

        public override String ToString()
        {
            // Gives, e.g., "( 1000.0Hz, 25.0dB )".
            return String.Format("( {0}, " + Format.single(1) + "dB )", frequency.ToString(), _db);
        }

        public Point(IFrequency frequency, float db)
        {
            _frequency = frequency;
            _db = db;
        }
    }
}
