/*
 * Wraps a System.Threading.Timer as a one-shot, restartable countdown that tracks whether it is
 * armed and calls the supplied callback once when the timeout, in milliseconds, elapses.
 */
namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless;

public class LedActivityTimer : IDisposable
{
    public bool IsTimerRunning { get; private set; }

    private readonly Timer timer;
    private readonly int timeout;
    private readonly TimerCallback userCallback;

    public LedActivityTimer(int timeout, TimerCallback userCallback)
    {
        IsTimerRunning = false;
        this.timeout = timeout;
        this.userCallback = userCallback;
        // Created disarmed. A period of Infinite means each Start fires at most once.
        timer = new Timer(TimerExpired, null, Timeout.Infinite, Timeout.Infinite);
    }

    public void Start()
    {
        IsTimerRunning = true;
        // Calling Start while the timer is running re-arms it, so the countdown restarts from now.
        timer.Change(timeout, Timeout.Infinite);
    }

    public void Stop()
    {
        timer.Change(Timeout.Infinite, Timeout.Infinite);
        IsTimerRunning = false;
    }

    private void TimerExpired(object? obj)
    {
        // The flag is cleared before the callback, so code run from the callback already sees the
        // timer as stopped.
        IsTimerRunning = false;

        userCallback.Invoke(obj);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            this.timer?.Dispose();
        }
    }
}
