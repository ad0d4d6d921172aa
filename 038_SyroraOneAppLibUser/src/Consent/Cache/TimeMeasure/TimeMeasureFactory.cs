/*
 * Creates time measures that start at zero or at a given age. The internal overloads reuse a
 * supplied stopwatch and fall back to a fresh one when it is null.
 */
using System.Diagnostics;

namespace Syrora.OneApp.Lib.User.Consent.Cache.TimeMeasure
{
    internal sealed class TimeMeasureFactory : ITimeMeasureFactory
    {
        public ITimeMeasure StartNew() => new TimeMeasure(TimeSpan.Zero);

        public ITimeMeasure StartNewAt(TimeSpan elapsed) => new TimeMeasure(elapsed);

        internal ITimeMeasure StartNew(Stopwatch measure) => measure != null ? new TimeMeasure(TimeSpan.Zero, measure) : StartNew();

        internal ITimeMeasure StartNewAt(TimeSpan elapsed, Stopwatch measure) => measure != null ? new TimeMeasure(elapsed, measure) : StartNewAt(elapsed);
    }
}
