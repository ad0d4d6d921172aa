/*
 * Reports elapsed time as a starting offset plus a running stopwatch, so a measure can resume from
 * an age stored elsewhere.
 */
using System.Diagnostics;

namespace Syrora.OneApp.Lib.User.Consent.Cache.TimeMeasure
{
    internal sealed class TimeMeasure : ITimeMeasure
    {
        private readonly Stopwatch _measure;

        private TimeSpan _initialElapsed;

        public TimeMeasure(TimeSpan initialElapsed) : this(initialElapsed, Stopwatch.StartNew())
        {
        }

        internal TimeMeasure(TimeSpan initialElapsed, Stopwatch measure)
        {
            _initialElapsed = initialElapsed;
            _measure = measure;
        }

        /// <summary>
        /// For example, a measure started at 3 minutes and read 2 seconds later gives 3:02.
        /// </summary>
        public TimeSpan Elapsed => _initialElapsed + _measure.Elapsed;

        public void Restart()
        {
            // Dropping the offset makes the measure count from zero.
            _initialElapsed = TimeSpan.Zero;
            _measure.Restart();
        }

        public void RestartAt(TimeSpan elapsed)
        {
            _initialElapsed = elapsed;
            _measure.Restart();
        }
    }
}
