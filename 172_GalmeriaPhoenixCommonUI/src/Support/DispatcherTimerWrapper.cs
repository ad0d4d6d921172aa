/*
 * Adapts a WPF DispatcherTimer to the ITimer interface, raising Elapsed on the dispatcher thread
 * at each interval between Start and Stop. Construction must happen on a thread that already has a
 * dispatcher. Cleanup detaches the tick handler and stops the timer, after which Elapsed is no
 * longer raised.
 */
using System;
using System.Windows.Threading;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public class DispatcherTimerWrapper : ITimer
    {
        /// <summary>
        /// Starting with an empty handler lets OnTick raise the event without a null check.
        /// </summary>
        public event EventHandler Elapsed = (a, b) => { };

        private readonly DispatcherTimer timer;

        public DispatcherTimerWrapper(TimeSpan tickTime)
        {
            ValidateDispatcherThread();
            timer = new DispatcherTimer();
            timer.Interval = tickTime;
            timer.Tick += OnTick;
        }

        public DispatcherTimerWrapper(TimeSpan tickTime, DispatcherPriority priority)
        {
            ValidateDispatcherThread();
            timer = new DispatcherTimer(priority);
            timer.Interval = tickTime;
            timer.Tick += OnTick;
        }

        private void ValidateDispatcherThread()
        {
            // Checked first because DispatcherTimer would otherwise bind to
            // Dispatcher.CurrentDispatcher, which creates a new dispatcher for this thread instead
            // of failing.
            if (System.Windows.Threading.Dispatcher.FromThread(System.Threading.Thread.CurrentThread) == null)
            {
                throw new InvalidOperationException($"There is no Dispatcher for thread {nameof(System.Threading.Thread.CurrentThread.ManagedThreadId)}" +
                    $"='{System.Threading.Thread.CurrentThread.ManagedThreadId}'. Probably this is not UI thread.");
            }
        }

        private void OnTick(object sender, EventArgs e)
        {
            Elapsed(this, EventArgs.Empty);
        }

        public void Cleanup()
        {
            timer.Tick -= OnTick;
            timer.Stop();
        }

        public void Start()
        {
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
        }
    }
}
