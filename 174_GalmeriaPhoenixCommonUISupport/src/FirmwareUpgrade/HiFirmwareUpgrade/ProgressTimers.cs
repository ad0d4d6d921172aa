/*
 * Keeps one one-second DispatcherTimer per side and counts the ticks as elapsed seconds, raising
 * InstrumentUpgradeProgressChanged with the side and its count on each tick. Starting a side
 * replaces any existing timer and resets its count to zero. Pause and resume toggle every timer
 * without losing counts. Stopping removes the timer but keeps the last count until the next start.
 */
namespace Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Threading;

    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// This implementation provides timing logic required for calculating estimated time left
    /// for instrument firmware upgrade progress.
    /// </summary>
    /// <remarks>
    /// Designed to be used in a single-threaded context (i.e. no mutex needed in every method).
    /// </remarks>
    [Export(typeof(IProgressTimers), IsSingleton = false)]
    internal class ProgressTimers : IProgressTimers
    {
        private const int TimerIntervalSec = 1;

        private readonly Dictionary<StrictSide, DispatcherTimer> timers;
        private readonly Dictionary<StrictSide, int> elapsedTimesSec;

        public event EventHandler<ProgressTimerEventArgs> InstrumentUpgradeProgressChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressTimers"/> class.
        /// </summary>
        public ProgressTimers()
        {
            this.timers = new Dictionary<StrictSide, DispatcherTimer>();
            this.elapsedTimesSec = new Dictionary<StrictSide, int>();
        }

        /// <inheritdoc/>
        public void StartTimer(StrictSide side)
        {
            // Stopping first detaches the old handler, so restarting a side never leaves two
            // timers ticking for it.
            this.StopTimer(side);

            this.timers[side] = CreateTimer(side);
            this.elapsedTimesSec[side] = 0;

            this.timers[side].Start();
        }

        /// <inheritdoc/>
        public void StopTimer(StrictSide side)
        {
            if (this.timers.ContainsKey(side))
            {
                this.timers[side].Stop();
                this.timers[side].Tick -= TimerTickHandler;
                this.timers.Remove(side);
            }
        }

        /// <inheritdoc/>
        public void StopTimers()
        {
            // Keys are copied first because StopTimer removes entries, and changing a dictionary
            // while enumerating it throws.
            foreach (var side in this.timers.Keys.ToList())
            {
                this.StopTimer(side);
            }
        }

        /// <inheritdoc/>
        public void PauseTimers()
        {
            // Disabling the timer keeps both the timer and the elapsed count, so ResumeTimers
            // continues counting from where it stopped.
            foreach (var timer in this.timers)
            {
                timer.Value.IsEnabled = false;
            }
        }

        /// <inheritdoc/>
        public void ResumeTimers()
        {
            foreach (var timer in this.timers)
            {
                timer.Value.IsEnabled = true;
            }
        }

        private void TimerTickHandler(object sender, EventArgs e)
        {
            var side = (StrictSide)((DispatcherTimer)sender).Tag;
            // Each tick adds one second. For example, after three ticks the event carries 3.
            this.elapsedTimesSec[side]++;

            var args = new ProgressTimerEventArgs(side, elapsedTimesSec[side]);
            InstrumentUpgradeProgressChanged?.Invoke(this, args);
        }

        private DispatcherTimer CreateTimer(StrictSide side)
        {
            var timer = new DispatcherTimer
            {
                Interval = new TimeSpan(0, 0, 0, TimerIntervalSec),
                Tag = side,
            };

            timer.Tick += TimerTickHandler;

            return timer;
        }
    }
}
