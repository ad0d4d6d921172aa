/*
 * Carries three durations, left of, inside and right of a range, as get-only properties that only
 * the constructor sets.
 */
using System;

namespace Syrora.OneApp.Module.HearingFitness.Core.Metrics.Calculators
{
    /// <summary>
    /// A default instance holds TimeSpan.Zero in all three.
    /// </summary>
    internal struct SessionCapacity
    {
        public TimeSpan LeftOfRange { get; }

        public TimeSpan InRange { get; }

        public TimeSpan RightOfRange { get; }

        public SessionCapacity(TimeSpan leftOfRange, TimeSpan inRange, TimeSpan rightOfRange)
        {
            LeftOfRange = leftOfRange;
            InRange = inRange;
            RightOfRange = rightOfRange;
        }
    }
}
