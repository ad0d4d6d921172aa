/*
 * Twelfth-octave curves over 65 frequencies from 203.125 to 8000 Hz, built the same way as
 * audiograms. fromLevelStrings reads strings by position against the 73-entry wide list, and the
 * input count picks the wide or plain class. The Curve base then keeps only points whose frequency
 * instance is in the chosen list, in list order.
 */
using System;
using System.Collections.Generic;

namespace Gallavia.Audiometry
{
    public class Octave12th : Curve
    {
        /// <summary>
        /// 65 ascending entries. They include all ten Audiogram frequencies as the same instances,
        /// so an Audiogram.Adapter can read those values off such a curve.
        /// </summary>
        public static List<IFrequency> FREQUENCIES;
        /// <summary>
        /// List order is the string position order for parsing, so inserting a frequency shifts
        /// every later position.
        /// </summary>
        static Octave12th()
        {
            FREQUENCIES = new List<IFrequency>();
            FREQUENCIES.Add(Frequency.Hz200);
            FREQUENCIES.Add(Frequency.Hz210);
            FREQUENCIES.Add(Frequency.Hz225);
            FREQUENCIES.Add(Frequency.Hz235);
            FREQUENCIES.Add(Frequency.Hz250);
            FREQUENCIES.Add(Frequency.Hz265);
            FREQUENCIES.Add(Frequency.Hz280);
            FREQUENCIES.Add(Frequency.Hz300);
            FREQUENCIES.Add(Frequency.Hz315);
            FREQUENCIES.Add(Frequency.Hz335);
            FREQUENCIES.Add(Frequency.Hz355);
            FREQUENCIES.Add(Frequency.Hz375);
            FREQUENCIES.Add(Frequency.Hz400);
            FREQUENCIES.Add(Frequency.Hz420);
            FREQUENCIES.Add(Frequency.Hz450);
            FREQUENCIES.Add(Frequency.Hz470);
            FREQUENCIES.Add(Frequency.Hz500);
            FREQUENCIES.Add(Frequency.Hz530);
            FREQUENCIES.Add(Frequency.Hz560);
            FREQUENCIES.Add(Frequency.Hz595);
            FREQUENCIES.Add(Frequency.Hz630);
            FREQUENCIES.Add(Frequency.Hz670);
            FREQUENCIES.Add(Frequency.Hz710);
            FREQUENCIES.Add(Frequency.Hz750);
            FREQUENCIES.Add(Frequency.Hz800);
            FREQUENCIES.Add(Frequency.Hz840);
            FREQUENCIES.Add(Frequency.Hz900);
            FREQUENCIES.Add(Frequency.Hz945);
            FREQUENCIES.Add(Frequency.Hz1000);
            FREQUENCIES.Add(Frequency.Hz1060);
            FREQUENCIES.Add(Frequency.Hz1120);
            FREQUENCIES.Add(Frequency.Hz1190);
            FREQUENCIES.Add(Frequency.Hz1250);
            FREQUENCIES.Add(Frequency.Hz1335);
            FREQUENCIES.Add(Frequency.Hz1400);
            FREQUENCIES.Add(Frequency.Hz1500);
            FREQUENCIES.Add(Frequency.Hz1600);
            FREQUENCIES.Add(Frequency.Hz1680);
            FREQUENCIES.Add(Frequency.Hz1800);
            FREQUENCIES.Add(Frequency.Hz1890);
            FREQUENCIES.Add(Frequency.Hz2000);
            FREQUENCIES.Add(Frequency.Hz2120);
            FREQUENCIES.Add(Frequency.Hz2240);
            FREQUENCIES.Add(Frequency.Hz2380);
            FREQUENCIES.Add(Frequency.Hz2500);
            FREQUENCIES.Add(Frequency.Hz2670);
            FREQUENCIES.Add(Frequency.Hz2800);
            FREQUENCIES.Add(Frequency.Hz3000);
            FREQUENCIES.Add(Frequency.Hz3150);
            FREQUENCIES.Add(Frequency.Hz3365);
            FREQUENCIES.Add(Frequency.Hz3550);
            FREQUENCIES.Add(Frequency.Hz3775);
            FREQUENCIES.Add(Frequency.Hz4000);
            FREQUENCIES.Add(Frequency.Hz4240);
            FREQUENCIES.Add(Frequency.Hz4500);
            FREQUENCIES.Add(Frequency.Hz4760);
            FREQUENCIES.Add(Frequency.Hz5000);
            FREQUENCIES.Add(Frequency.Hz5340);
            FREQUENCIES.Add(Frequency.Hz5600);
            FREQUENCIES.Add(Frequency.Hz6000);
            FREQUENCIES.Add(Frequency.Hz6300);
            FREQUENCIES.Add(Frequency.Hz6725);
            FREQUENCIES.Add(Frequency.Hz7100);
            FREQUENCIES.Add(Frequency.Hz7550);
            FREQUENCIES.Add(Frequency.Hz8000);
        }

        /// <summary>
        /// Underscore strings are skipped but still use up their position, since toPoints is called
        /// without the dense flag.
        /// </summary>
        public static ICurve fromLevelStrings(List<String> levelStrings)
        {
            List<IPoint> points = Point.toPoints(Octave12thWide.FREQUENCIES_WIDE, levelStrings);

            // Exactly 73 strings give an Octave12thWide; any other count gives an Octave12th,
            // which keeps only the first 65 positions, e.g. 70 strings lose values 66 to 70.
            return levelStrings.Count == Octave12thWide.FREQUENCIES_WIDE.Count ? new Octave12thWide(points) : new Octave12th(points);
        }

        /// <summary>
        /// Lets Octave12thWide pass its own list; this path sets the dense flag on Curve, while the
        /// public constructor does not.
        /// </summary>
        protected Octave12th(List<IPoint> points, List<IFrequency> frequencies) : base(points, frequencies, true) { }

        /// <summary>
        /// Keeps points at the 65 base frequencies; points at other frequencies are dropped, and
        /// duplicates throw.
        /// </summary>
        public Octave12th(List<IPoint> points) : base(points, FREQUENCIES) { }
    }
}
