using System;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Base class for periodic polling on a dispatcher timer. Subclasses implement TimerElapsed and
    /// may override the Initialize, Started and Stopped hooks. Start runs Initialize and stops any
    /// running timer. It then creates a Background-priority timer at the given interval in
    /// milliseconds and calls Started. Stop unhooks and cleans up the timer and then calls Stopped.
    /// </summary>
    public abstract class PollTimerBase
    {
        private readonly int pollInterval;
        private ITimer pollTimer;
        private ITimerProvider dispatcherTimerProvider;

        protected abstract void TimerElapsed();

        public PollTimerBase(ITimerProvider dispatcherTimerProvider, int interval)
        {
            this.dispatcherTimerProvider = dispatcherTimerProvider;
            // Interval is in milliseconds; 500 gives a poll every 0.5 seconds.
            this.pollInterval = interval;
        }

        protected virtual void Initialize(){}

        protected virtual void Started(){}

        protected virtual void Stopped(){}

        public void Start()
        {
            // Initialize runs on every Start, including restarts, and before the old timer is
            // stopped.
            Initialize();

            if (this.pollTimer != null)
            {
                // Restarting replaces the old timer, so Stopped runs before the new Started and
                // two timers never both call TimerElapsed.
                this.Stop();
            }

            this.pollTimer = this.dispatcherTimerProvider.CreateDispatcherTimer(
                TimeSpan.FromMilliseconds(this.pollInterval),
                System.Windows.Threading.DispatcherPriority.Background);
            this.pollTimer.Elapsed += this.OnPollRequest;
            this.pollTimer.Start();
            Started();
        }

        public void Stop()
        {
            if (this.pollTimer != null)
            {
                // The handler is detached before Cleanup so this object no longer handles the old
                // timer's Elapsed event.
                this.pollTimer.Elapsed -= this.OnPollRequest;
                this.pollTimer.Cleanup();
                this.pollTimer = null;
                // Stopped is called only when a timer was actually running, so calling Stop twice
                // raises it once.
                Stopped();
            }
        }

        private void OnPollRequest(object sender, EventArgs e)
        {
            this.TimerElapsed();
        }
    }
}
