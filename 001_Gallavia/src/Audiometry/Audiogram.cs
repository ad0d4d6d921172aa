/*
 * Builds standard ten-frequency audiograms from level strings and turns a curve back into a level
 * string. fromLevelStrings parses by position against the twelve wide frequencies. The input count
 * then picks the wide or plain class, and the Curve base keeps only points at that class's own
 * frequencies. Adapter writes one token per frequency in its list, so its output can be read back
 * by fromLevelStrings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Gallavia.Audiometry
{
    // Note - the adapter uses hard-coded knowledge of frequencies in audiogram
    // to convert an arbitrary set of frequencies... :(
    public class Audiogram : Curve
    {
        /// <summary>
        /// Ten shared Frequency instances, ascending from 250 to 8000 Hz; this order is the string
        /// position order for parsing and for Adapter output.
        /// </summary>
        public static List<IFrequency> FREQUENCIES;

        public static ICurve fromLevelStrings(List<String> levelStrings)
        {
            List<IPoint> points = Point.toPoints(AudiogramWide.FREQUENCIES_WIDE, levelStrings);

            // Exactly twelve strings give an AudiogramWide; any other count gives an Audiogram,
            // which drops points at 10000 and 12500 Hz, e.g. eleven strings lose their eleventh
            // value.
            return levelStrings.Count == AudiogramWide.FREQUENCIES_WIDE.Count ? new AudiogramWide(points) : new Audiogram(points);
        }

        public class Adapter : IAudiogramAdapter
        {
            private List<IFrequency> _frequencies;

            public Adapter()
                : this(FREQUENCIES)
            {
            }

            public String generate(ICurve audiogram)
            {
                String[] points = new String[_frequencies.Count];
                int index = 0;

                foreach(IFrequency frequency in _frequencies)
                {
                    // A frequency with no point stays an underscore, which toPoints skips when the
                    // text is parsed again.
                    points[index] = Point.UNDERSCORE;

                    foreach(Point point in audiogram.points)
                    {
                        // Reference comparison, so only the shared Frequency instances match; with
                        // several matches the last one wins.
                        if (point.frequency == frequency)
                        {
                            points[index] = String.Format(CultureInfo.InvariantCulture, Format.single(0), point.dB);
                        }
                    }

                    index++;
                }

                return String.Join(" ", points);
            }

            protected Adapter(List<IFrequency> frequencies)
            {
                _frequencies = frequencies;
            }
        }

        protected Audiogram(List<IPoint> points, List<IFrequency> frequencies)
            : base(points, frequencies)
        {
        }

        protected Audiogram(List<IPoint> points, List<IFrequency> frequencies, bool isDense)
        : base(points, frequencies, isDense)
        {
        }

        static Audiogram()
        {
            FREQUENCIES = new List<IFrequency>();
            FREQUENCIES.Add(Frequency.Hz250);
            FREQUENCIES.Add(Frequency.Hz500);
            FREQUENCIES.Add(Frequency.Hz750);
            FREQUENCIES.Add(Frequency.Hz1000);
            FREQUENCIES.Add(Frequency.Hz1500);
            FREQUENCIES.Add(Frequency.Hz2000);
            FREQUENCIES.Add(Frequency.Hz3000);
            FREQUENCIES.Add(Frequency.Hz4000);
            FREQUENCIES.Add(Frequency.Hz6000);
            FREQUENCIES.Add(Frequency.Hz8000);
        }

        // why a constructor? so applications should only have to reference this lib
        public Audiogram(List<IPoint> points)
            : base(points, FREQUENCIES)
        {
        }
    }
}
