/*
 * Keeps an estimated playback position between sparse updates by adding elapsed stopwatch time on
 * each dispatcher timer tick while playing. ProgressUpdated is raised after each update or tick,
 * and StreamEnded whenever the position has reached the length. UpdateProgress replaces the
 * estimate with a real position, Stop freezes it, and Dispose stops the timer.
 */
namespace Syrora.SoundStudio.Player.Internal
{
  using System;
  using System.Diagnostics;
  using System.Windows.Threading;

  /// <summary>
  /// Handles smoothing of duration notifications.
  /// </summary>
  internal sealed class ProgressSmoother : IDisposable
  {
    const int DefaultNotificationRate = 60;
    
    readonly Stopwatch stopwatch;

    readonly DispatcherTimer timer;

    int notificationRate = DefaultNotificationRate;

    double timeLength;

    bool playing;

    public ProgressSmoother()
    {
      this.stopwatch = new Stopwatch();
      this.stopwatch.Start();
      this.timer = new DispatcherTimer();
      this.timer.Tick += this.OnTimerTick;
      // With the default rate of 60 this gives an interval of about 16.7 ms.
      this.timer.Interval = TimeSpan.FromMilliseconds(1000d / this.notificationRate);
      this.timer.Start();
    }

    public event EventHandler ProgressUpdated;

    public event EventHandler StreamEnded;

    public double TimeProgress { get; private set; }

    public void UpdateProgress(double current, double length, bool isPlaying)
    {
      // Restarting here means the next tick adds only the time elapsed since this real position
      // was given.
      this.stopwatch.Restart();
      this.TimeProgress = current;
      this.timeLength = length;
      this.playing = isPlaying;
      this.SendProgressNotification();
    }

    public void Stop()
    {
      this.playing = false;
    }

    public void Dispose()
    {
      this.timer.Stop();
    }

    private void OnTimerTick(object sender, EventArgs eventArgs)
    {
      if (!this.playing)
      {
        // Discards time spent while not playing, so resuming does not jump forward.
        this.stopwatch.Restart();
        return;
      }

      this.TimeProgress += this.stopwatch.Elapsed.TotalSeconds;
      this.stopwatch.Restart();
      this.SendProgressNotification();
    }

    private void SendProgressNotification()
    {
      // Magnitudes below double.Epsilon become exactly 0, and values past the length become the
      // length. Because of that clamp, StreamEnded fires on every notification while the position
      // stays at the length, including when both are 0.
      if (Math.Abs(this.TimeProgress) < double.Epsilon)
      {
        this.TimeProgress = 0;
      }
      else if (this.TimeProgress > this.timeLength)
      {
        this.TimeProgress = this.timeLength;
      }

      this.ProgressUpdated?.Invoke(this, EventArgs.Empty);
      if (this.TimeProgress >= this.timeLength)
      {
        this.StreamEnded?.Invoke(this, EventArgs.Empty);
      }
    }
  }
}
