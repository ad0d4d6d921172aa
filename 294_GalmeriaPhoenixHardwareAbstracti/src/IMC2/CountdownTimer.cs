namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2;

using System;
using System.Threading;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.Support;

/// <summary>
/// Manages the countdown timer.
/// </summary>
internal sealed class CountdownTimer : ICountdownTimer, IDisposable
{
  private bool isDisposed;
  private readonly Timer timer;
  private readonly TimeSpan period;
  private readonly TimeSpan dueTime;

  /// <summary>
  /// Initializes a new instance of the <see cref="CountdownTimer"/> class.
  /// </summary>
  /// <param name="onTimerTick">IMC2 countdown timer tick action.</param>
  /// <param name="countDownInMs">Count down in milliseconds.</param>
  public CountdownTimer(Action onTimerTick, int countDownInMs)
  {
    this.dueTime = TimeSpan.FromMilliseconds(countDownInMs);
    // A period of -1 ms makes the timer fire once after dueTime rather than repeat.
    this.period = TimeSpan.FromMilliseconds(-1);
    this.timer = new Timer((state) => onTimerTick(), null, this.dueTime, this.period);
  }

  public void Restart()
  {
    // Restarts the full countdown from now, including after it has fired or been stopped.
    this.timer.Change(this.dueTime, this.period);
  }

  public void Stop()
  {
    // A due time of -1 stops the timer without disposing it, so Restart can still be used.
    this.timer.Change(-1, -1);
  }

  public void Dispose()
  {
    if (this.isDisposed)
    {
      return;
    }

    this.timer.Dispose();

    this.isDisposed = true;
  }
}
