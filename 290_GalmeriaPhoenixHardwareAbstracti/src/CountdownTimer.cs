/*
 * Wraps a System.Threading.Timer as a one-shot countdown. The callback fires once on a thread-pool
 * thread, countDownInMs after construction or after the latest Restart. Stop disarms the timer
 * until the next Restart, and the countdown is already running when the constructor returns.
 */
using System;
using System.Threading;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    class CountdownTimer : IDisposable
    {
        private bool isDisposed;
        private readonly Timer timer;
        private readonly TimeSpan period;
        private readonly TimeSpan dueTime;

        public CountdownTimer(Action onTimerTick, int countDownInMs)
        {
            dueTime = TimeSpan.FromMilliseconds(countDownInMs);
            // A period of -1 ms turns off periodic signalling, so each arming gives exactly one
            // tick.
            period = TimeSpan.FromMilliseconds(-1);
            timer = new Timer(_ => { onTimerTick.Invoke(); }, null, dueTime, period);
        }

        public void Restart()
        {
            timer.Change(dueTime, period);
        }

        public void Stop()
        {
            timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            timer.Dispose();
            isDisposed = true;
        }
    }
}
