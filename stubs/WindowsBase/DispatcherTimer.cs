// Stand-in for WPF's System.Windows.Threading.DispatcherTimer (WindowsBase): only the members the project calls.
using System.Threading;

namespace System.Windows.Threading
{
    /// <summary>
    /// A timer whose ticks run on the dispatcher of the thread that created it: each time the interval has elapsed while the
    /// timer is enabled, a tick is queued to that dispatcher (raised when the dispatcher runs it).
    /// </summary>
    public class DispatcherTimer
    {
        private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        private readonly object sync = new object();
        private readonly DispatcherPriority priority;
        private Timer timer;
        private bool isEnabled;

        public DispatcherTimer()
            : this(DispatcherPriority.Background)
        {
        }

        /// <summary>A timer whose ticks are queued at the given priority.</summary>
        public DispatcherTimer(DispatcherPriority priority) => this.priority = priority;

        public event EventHandler Tick;

        public TimeSpan Interval { get; set; }

        public object Tag { get; set; }

        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                lock (sync)
                {
                    if (isEnabled == value)
                    {
                        return;
                    }

                    isEnabled = value;
                    if (value)
                    {
                        timer = new Timer(_ => OnElapsed(), null, Interval, Interval);
                    }
                    else
                    {
                        timer?.Dispose();
                        timer = null;
                    }
                }
            }
        }

        public void Start() => IsEnabled = true;

        public void Stop() => IsEnabled = false;

        private void OnElapsed()
        {
            dispatcher.BeginInvoke(new Action(() =>
            {
                if (IsEnabled)
                {
                    Tick?.Invoke(this, EventArgs.Empty);
                }
            }), priority);
        }
    }
}
