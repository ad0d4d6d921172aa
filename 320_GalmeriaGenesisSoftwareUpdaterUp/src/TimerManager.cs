/*
 * Keeps one shared timer that calls a client back when its check interval has passed since its
 * last check. Setup works out how long remains until LastCheck plus Interval and arms the timer
 * for that delay, capped at Int32.MaxValue milliseconds. If the check is already due, Setup arms
 * the timer for a full interval and calls the client right away. Each time the timer fires, Setup
 * runs again with the same client and reads the client's TimerSetup afresh. Teardown, which
 * Dispose also calls, releases the timer.
 */
using System;
using System.Timers;

namespace Galmeria.Genesis.SoftwareUpdater.UpdateController
{
    /// <summary>
    /// Holds a client's schedule: the interval in milliseconds and the time of the last check. Two
    /// values are equal only when both fields match exactly.
    /// </summary>
    public struct TimerSetup : IEquatable<TimerSetup>
    {
        public TimerSetup(double interval, DateTime lastCheck)
            : this()
        {
            this.Interval = interval;
            this.LastCheck = lastCheck;
        }

        public double Interval { get; set; }
        public DateTime LastCheck { get; set; }

        #region IEquatable<TimerSetup> Members

        public bool Equals(TimerSetup timerSetup)
        {
            return (timerSetup.Interval == this.Interval && timerSetup.LastCheck == this.LastCheck);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is TimerSetup)) return false;
            return this.Equals((TimerSetup)obj);
        }

        public override int GetHashCode()
        {
            // The factor of 17 keeps a swapped pair of field hashes from summing to the same
            // value.
            return this.Interval.GetHashCode() + 17 * this.LastCheck.GetHashCode();
        }

        public static bool operator ==(TimerSetup timerSetup1, TimerSetup timerSetup2)
        {
            return timerSetup1.Equals(timerSetup2);
        }

        public static bool operator !=(TimerSetup timerSetup1, TimerSetup timerSetup2)
        {
            return !timerSetup1.Equals(timerSetup2);
        }
        #endregion
    }

    public class TimerManager : IDisposable
    {
        private const int TIMER_MAX_SPANS = Int32.MaxValue;
        private TimerManagerTimer timer = null;
        private static TimerManager instance;
        private TimerManager()
        { 
        }

        public static TimerManager Instance
        {
            get
            {
                if (null == instance)
                {
                    instance = new TimerManager();
                }

                return instance;
            }
        }

        public void Setup(ITimerManagerClient timerManagerClient)
        {
            // A zero interval turns scheduling off, and any timer already running is left as it
            // was.
            if (timerManagerClient.TimerSetup.Interval == 0)
                return;
            var nextCheck = timerManagerClient.TimerSetup.LastCheck.AddMilliseconds(timerManagerClient.TimerSetup.Interval);
            var timeLeft = nextCheck.Subtract(DateTime.Now);
            // For example, with LastCheck 10:00 and an interval of 3,600,000, a call at 10:20
            // leaves 2,400,000 ms. A call at 11:30 gives a negative value, so the check is
            // overdue.
            var startTimer = timeLeft.TotalMilliseconds <= 0;
            if (startTimer)
                timeLeft = TimeSpan.FromMilliseconds(timerManagerClient.TimerSetup.Interval);
            // Values above Int32.MaxValue milliseconds are capped, so a longer wait fires early
            // and then reschedules itself.
            var timeToStart = timeLeft.TotalMilliseconds <= TIMER_MAX_SPANS
                ? timeLeft.TotalMilliseconds
                : TIMER_MAX_SPANS;
            // The timer is created once and reused. A later Setup with a different client replaces
            // the previous one.
            if (this.timer == null)
            {
                this.timer = new TimerManagerTimer();
                this.timer.Elapsed += this.timer_Elapsed;
            }

            this.timer.TimerManagerClient = timerManagerClient;
            this.timer.Interval = timeToStart;
            this.timer.Start();
            // The immediate call comes after the timer starts. If the client does not update
            // LastCheck, every tick finds the check overdue again and calls the client once per
            // interval.
            if (startTimer)
                timerManagerClient.TimerElapsed();
        }

        public void Teardown()
        {
            if (this.timer != null)
            {
                this.timer.Stop();
                this.timer.Elapsed -= this.timer_Elapsed;
                this.timer.Dispose();
                // Clearing the field lets a later Setup create a new timer.
                this.timer = null;
            }
        }

        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            var timer = sender as TimerManagerTimer;
            ITimerManagerClient timerManagerClient = null;
            if (timer != null)
            {
                timerManagerClient = timer.TimerManagerClient;
            }

            if (timerManagerClient != null)
            {
                // Rescheduling reads the client's TimerSetup again, so a LastCheck updated by the
                // client moves the next tick.
                this.Setup(timerManagerClient);
            }
        }

        /// <summary>
        /// Carries the client with the timer so that the elapsed handler knows whom to reschedule.
        /// </summary>
        internal class TimerManagerTimer : Timer
        {
            private ITimerManagerClient timerManagerClient;

            public ITimerManagerClient TimerManagerClient
            {
                get
                {
                    return this.timerManagerClient;
                }

                set
                {
                    this.timerManagerClient = value;
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            this.Teardown();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
