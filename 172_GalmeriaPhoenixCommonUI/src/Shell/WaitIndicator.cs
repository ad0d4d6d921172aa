/*
 * Shows the wait cursor while the UI thread is busy, either on explicit request or when the
 * dispatcher has not reached background priority for a while. After Start, two 100 ms dispatcher
 * timers run. The render-priority timer marks the UI busy once the background-priority timer has
 * not run for over 300 ms. The background timer clears that automatic busy state and counts down
 * before removing the wait cursor. SetBusy and ClearBusy keep a nesting count, and ShowIndicator
 * wraps one such pair in an IDisposable.
 */
using System;
using System.Windows.Input;
using System.Windows.Threading;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using ITimer = Galmeria.Phoenix.CommonUI.Support.ITimer;

namespace Galmeria.Phoenix.CommonUI.Shell
{
    [Export(
        new[] {typeof(IWaitIndicator), typeof(WaitIndicator)},
        IsSingleton = true)]
    internal class WaitIndicator : IWaitIndicator
    {
        private readonly ITimer backgroundTimer;
        private readonly ITimer renderTimer;
        private DateTime lastBackground;
        private int countDown;
        private int busyCount;
        private int autoBusyCount;
        private readonly IUiSynchronizationContext synchronizationContext;
        private readonly int countDownStart = 3;
        private readonly int busyDelayMs = 300;

        [ImportingConstructor]
        public WaitIndicator(ITimerProvider timerProvider, IProvideUiSynchronizationContext provideUiSynchronizationContext)
        {
            synchronizationContext = provideUiSynchronizationContext.SynchronizationContext;

            renderTimer = timerProvider.CreateDispatcherTimer(TimeSpan.FromMilliseconds(100), DispatcherPriority.Render);
            renderTimer.Elapsed += OnRender;

            backgroundTimer = timerProvider.CreateDispatcherTimer(TimeSpan.FromMilliseconds(100), DispatcherPriority.Background);
            backgroundTimer.Elapsed += OnBackground;
        }

        public void Start()
        {
            // Resetting the timestamp keeps the first render tick from reporting an old gap as
            // busy.
            lastBackground = DateTime.Now;
            renderTimer?.Start();
            backgroundTimer?.Start();
        }

        private void OnRender(object sender, EventArgs e)
        {
            // If the background timer last ran over 300 ms ago, lower-priority work is being
            // starved. autoBusyCount keeps this from adding more than one automatic busy level.
            bool background = (DateTime.Now - lastBackground).TotalMilliseconds > busyDelayMs;
            if (background && autoBusyCount == 0)
            {
                autoBusyCount++;
                SetBusy();
            }
        }

        private void OnBackground(object sender, EventArgs eventArgs)
        {
            lastBackground = DateTime.Now;
            if (autoBusyCount > 0)
            {
                autoBusyCount--;
                ClearBusy();
            }
            // Once no busy levels remain, the cursor is removed only after countDownStart
            // background ticks, for example three ticks of about 100 ms each.
            if (Mouse.OverrideCursor == Cursors.Wait && busyCount == 0)
            {
                countDown--;
                if (countDown == 0)
                {
                    Mouse.OverrideCursor = null;
                }
            }
        }

        // The constructor calls SetBusy and Dispose calls ClearBusy, so a using block pairs the
        // two.
        private sealed class BusyIndicator : IDisposable
        {
            private readonly WaitIndicator parent;

            public BusyIndicator(WaitIndicator parentIndicator)
            {
                parent = parentIndicator;
                parent.SetBusy();
            }

            public void Dispose()
            {
                parent.ClearBusy();
            }
        }

        public IDisposable ShowIndicator()
        {
            return new BusyIndicator(this);
        }

        public void SetBusy()
        {
            busyCount++;
            // Only the step from zero to one resets the countdown and sets the cursor, which is
            // done through the UI synchronization context.
            if (busyCount == 1)
            {
                countDown = countDownStart;

                synchronizationContext.Send(() => { Mouse.OverrideCursor = Cursors.Wait; }, DispatcherPriority.Normal);
            }
        }

        public void ClearBusy()
        {
            // Does not touch the cursor; OnBackground removes it later, once busyCount is zero.
            busyCount--;
        }
    }
}
