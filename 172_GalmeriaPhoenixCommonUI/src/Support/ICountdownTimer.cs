namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Allows to provide countdown operations.
/// </summary>
public interface ICountdownTimer
{
    /// <summary>
    /// Runs onCountdown once countdownTime has elapsed.
    /// </summary>
    void StartCountdown(TimeSpan countdownTime, Action onCountdown);
    /// <summary>
    /// Async variant of StartCountdown; the callback is awaited, and the returned Task can be
    /// awaited too.
    /// </summary>
    Task StartCountdownAsync(TimeSpan countdownTime, Func<Task> onCountdown);

    /// <summary>
    /// Clears timer state. Call when you no longer use this timer.
    /// </summary>
    void Clear();
}

/// <summary>
/// Allows to dispense countdown timers.
/// </summary>
public interface ICountdownTimerProvider
{
    /// <summary>
    /// Hands out a timer; call Clear on it when it is no longer used.
    /// </summary>
    ICountdownTimer GetCountdownTimer();
}
