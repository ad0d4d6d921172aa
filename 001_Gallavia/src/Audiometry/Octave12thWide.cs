/*
 * Extends the twelfth-octave list with eight frequencies from 8476.5625 to 12500 Hz, 73 in all.
 */
using System.Collections.Generic;

namespace Gallavia.Audiometry
{
    public class Octave12thWide : Octave12th
    {
        public static List<IFrequency> FREQUENCIES_WIDE;

        static Octave12thWide()
        {
            FREQUENCIES_WIDE = new List<IFrequency>();

            // Reading Octave12th.FREQUENCIES runs its static constructor first, so the copy starts
            // with the 65 base entries in order.
            foreach(Frequency frequency in Octave12th.FREQUENCIES)
                FREQUENCIES_WIDE.Add(frequency);

            FREQUENCIES_WIDE.Add(Frequency.Hz8500);
            FREQUENCIES_WIDE.Add(Frequency.Hz9000);
            FREQUENCIES_WIDE.Add(Frequency.Hz9500);
            FREQUENCIES_WIDE.Add(Frequency.Hz10000);
            FREQUENCIES_WIDE.Add(Frequency.Hz10600);
            FREQUENCIES_WIDE.Add(Frequency.Hz11200);
            FREQUENCIES_WIDE.Add(Frequency.Hz11800);
            FREQUENCIES_WIDE.Add(Frequency.Hz12500);
        }

        protected Octave12thWide(List<IPoint> points, List<IFrequency> frequencies) : base(points, frequencies) { }

        /// <summary>
        /// Goes through Octave12th's protected constructor, so the dense flag reaches Curve.
        /// </summary>
        public Octave12thWide(List<IPoint> points) : base(points, FREQUENCIES_WIDE) { }
    }

}
