/*
 * Extends the audiogram to twelve frequencies by appending 10000 and 12500 Hz to Audiogram's list,
 * and its Adapter renders all twelve positions.
 */
using System.Collections.Generic;

namespace Gallavia.Audiometry
{
    public class AudiogramWide : Audiogram
    {
        public static List<IFrequency> FREQUENCIES_WIDE;

        public class Adapter : Audiogram.Adapter
        {
            public Adapter()
                : base(FREQUENCIES_WIDE)
            {
            }
        }

        // this constructor doesn't care what the list contains
        // this for use by sub-classes
        protected AudiogramWide(List<IPoint> points, bool isDense) : base(points, FREQUENCIES_WIDE, isDense) { }

        static AudiogramWide()
        {
            FREQUENCIES_WIDE = new List<IFrequency>();

            // Reading FREQUENCIES runs Audiogram's static constructor first, so the copy starts
            // with those ten entries in order.
            foreach(Frequency frequency in FREQUENCIES)
                FREQUENCIES_WIDE.Add(frequency);

            FREQUENCIES_WIDE.Add(Frequency.Hz10000);
            FREQUENCIES_WIDE.Add(Frequency.Hz12500);
        }

        public AudiogramWide(List<IPoint> points) : base (points, FREQUENCIES_WIDE) { }
    }
}
