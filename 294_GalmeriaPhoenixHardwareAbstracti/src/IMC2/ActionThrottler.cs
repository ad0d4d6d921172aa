using System;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2
{

    /// <summary>
    /// Prevents actions from running too frequently.
    /// </summary>
    public class ActionThrottler
    {
        /// <summary>
        /// Starts at DateTime.MinValue, so the elapsed time on the first call is huge and the first
        /// action always runs.
        /// </summary>
        private DateTime eventTimestamp;
        private readonly Func<DateTime> dateTimeProvider;

        public ActionThrottler(Func<DateTime> dateTimeProvider = null)
        {
            this.dateTimeProvider = dateTimeProvider ?? (() => DateTime.Now);
            this.eventTimestamp = default;
        }

        /// <summary>
        /// Throttles the action which is about to run.
        /// </summary>
        /// <param name="maxTimeSpan">The maximum timespan between 2 successful calls.</param>
        /// <param name="throttledAction">The action to run.</param>
        public void ThrottleAction(TimeSpan maxTimeSpan, Action throttledAction)
        {
            // The comparison is strict. With maxTimeSpan of 2 s, calls at 0 s, 1 s and 2.5 s run
            // the first and the third. A call exactly 2 s after the last run is skipped.
            if (this.CalculateTimeSinceLastAction() > maxTimeSpan)
            {
                // The timestamp is updated before the action runs, so a call made inside the
                // action is throttled. A null action still consumes the slot.
                this.eventTimestamp = this.dateTimeProvider();
                throttledAction?.Invoke();
            }
        }

        private TimeSpan CalculateTimeSinceLastAction()
        {
            return this.dateTimeProvider() - this.eventTimestamp;
        }
    }
}
