namespace Syrora.SoundStudio.Player.Internal
{
  using System;
  using System.Diagnostics;
  using System.Diagnostics.CodeAnalysis;
  using System.Reactive.Disposables;
  using System.Reactive.Linq;

  using CSCore.Win32;
  using CSCore.XAudio2;

  using Syrora.SoundStudio.Data.Observables;

  /// <summary>
  /// Defines the base for a sound that can be played through XAudio2. Used as base class for
  /// <see cref="DirectPlaybackSound"/>.
  /// </summary>
  // ReSharper disable once ClassWithVirtualMembersNeverInherited.Global
  internal abstract class PlayableSoundBase : IDisposable
  {
    readonly StreamingSourceVoiceListener listener;

    /// <summary>
    /// The playback progress in seconds at the last stream read.
    /// </summary>
    double progressSeconds;

    IDisposable playbackFinishedInterval;

    Stopwatch stopWatch;

    protected PlayableSoundBase(
      ObservableSound sound,
      XAudio2 audio,
      StreamingSourceVoiceListener listener,
      int channels)
    {
      // One lock object is shared by Play, Pause, Stop and Dispose and by subclasses, which keeps
      // the playing state consistent.
      this.Locker = new object();

      this.Sound = sound;
      this.Source = new AudioSource(sound.SoundBuffer);
      // The voice streams from the source; StreamRead then resets the end-of-playback timer below.
      this.SourceVoice = new StreamingSourceVoice(audio, this.Source, 1000);
      this.listener = listener;
      this.Channels = channels;

      this.Source.StreamRead += this.OnStreamRead;
    }

    /// <summary>
    /// Gets the duration in seconds for the sound buffer contained in this class.
    /// </summary>
    public double Length
    {
      get
      {
        return this.Source.LengthSeconds;
      }
    }

    /// <summary>
    /// Gets a value indicating whether this sound is playing.
    /// </summary>
    public bool IsPlaying { get; private set; }

    protected ObservableSound Sound { get; }

    protected AudioSource Source { get; }

    protected StreamingSourceVoice SourceVoice { get; }

    protected int Channels { get; }

    protected object Locker { get; }

    protected bool IsDisposed { get; private set; }

    /// <summary>
    /// Pauses the playback of the sound at the current playback position.
    /// </summary>
    public void Pause()
    {
      lock (this.Locker)
      {
        if (!this.IsPlaying)
        {
          return;
        }

        this.SourceVoice.Stop();
        this.ClearPlaybackFinishedInterval();
        this.IsPlaying = false;
      }

      this.PublishNewProgress();
    }

    /// <summary>
    /// Plays the source voice at its current position. If no new position
    /// was set, this (re)starts the playback. If the sound is already
    /// playing, calling Play will do nothing.
    /// </summary>
    public void Play()
    {
      lock (this.Locker)
      {
        if (this.IsPlaying)
        {
          return;
        }

        // The voice is registered with the listener before starting, and buffers left from an
        // earlier play are flushed.
        this.listener.Add(this.SourceVoice);
        this.SourceVoice.FlushSourceBuffers();
        this.SourceVoice.Start();
        this.IsPlaying = true;
      }

      this.PublishNewProgress();
    }

    /// <summary>
    /// Stops the playback and sets the playback position to 0.
    /// </summary>
    public void Stop()
    {
      lock (this.Locker)
      {
        this.StopInternal();
        this.Seek(0);
      }
    }

    /// <summary>
    /// Seeks to a new playback position. Use this instead of Source.Position to ensure the audio buffers are flushed correctly.
    /// </summary>
    /// <param name="progress">The new position in seconds.</param>
    public void Seek(double progress)
    {
      // Seek and the finish check lock on Source rather than Locker.
      lock (this.Source)
      {
        // The position wraps modulo the length; for a 10 s sound, a seek to 12 s lands at 2 s.
        var seconds = progress % this.Source.LengthSeconds;
        // Seeks closer than 10 ms to the current position are ignored, which avoids a
        // stop/flush/start glitch.
        if (Math.Abs(this.Source.ProgressSeconds - seconds) > 0.01)
        {
          // Converts seconds to samples at 44100 Hz, so 2 s becomes sample 88200.
          var samples = (long)(seconds * 44100d);

          if (this.IsPlaying)
          {
            this.SourceVoice.Stop();
            this.SourceVoice.FlushSourceBuffers();
          }

          this.Source.Position = samples;

          if (this.IsPlaying)
          {
            this.SourceVoice.Start();
          }
        }
      }

      this.PublishNewProgress();
    }

    // ReSharper disable once ClassWithVirtualMethodsNeverInherited.Global
    [SuppressMessage(
      "Microsoft.Usage",
      "CA2213:DisposableFieldsShouldBeDisposed",
      Justification = "SourceVoice is disposed, but the analysis does not detect it because it's not a field")]
    public virtual void Dispose()
    {
      // Unlocked fast path; the check is repeated under the lock, so two concurrent calls dispose
      // only once.
      if (this.IsDisposed)
      {
        return;
      }

      lock (this.Locker)
      {
        if (this.IsDisposed)
        {
          return;
        }

        // Unsubscribing first stops new reads from restarting the finish timer during teardown.
        this.Source.StreamRead -= this.OnStreamRead;
        this.ClearPlaybackFinishedInterval();

        this.StopInternal();
        this.SourceVoice.Dispose();
        this.Source.Dispose();
        this.listener.Remove(this.SourceVoice);

        this.IsDisposed = true;
      }
    }

    /// <summary>
    /// Publishes the new progress to <see cref="ObservableSound"/>. Does nothing in the base class.
    /// </summary>
    protected virtual void PublishNewProgress()
    {
    }

    private void StopInternal()
    {
      lock (this.Locker)
      {
        if (!this.IsPlaying)
        {
          return;
        }

        this.SourceVoice.Stop();
        this.listener.Remove(this.SourceVoice);

        this.IsPlaying = false;
      }
    }

    private void OnStreamRead(object sender, EventArgs e)
    {
      lock (this.Locker)
      {
        this.ClearPlaybackFinishedInterval();
        this.progressSeconds = this.Source.ProgressSeconds;
        // Each read restarts the stopwatch, so the finish check estimates the position as the
        // progress at the last read plus the time since.
        this.stopWatch = new Stopwatch();
        this.stopWatch.Start();
        // Polls every 25 ms whether the estimated position has passed the sound's length.
        this.playbackFinishedInterval =
          Observable.Interval(TimeSpan.FromMilliseconds(25)).Subscribe(_ => this.OnPlaybackFinishedInterval());
      }
    }

    private void ClearPlaybackFinishedInterval()
    {
      if (this.playbackFinishedInterval != null)
      {
        lock (this.Locker)
        {
          if (this.playbackFinishedInterval != null)
          {
            this.stopWatch.Stop();
            this.stopWatch = null;

            this.playbackFinishedInterval.Dispose();
            this.playbackFinishedInterval = null;
          }
        }
      }
    }

    private void OnPlaybackFinishedInterval()
    {
      var finished = false;
      lock (this.Locker)
      lock (this.Source)
      {
        // The null check drops ticks that were already queued when the interval was cleared.
        if (this.playbackFinishedInterval != null &&
            ((this.progressSeconds + (this.stopWatch.ElapsedMilliseconds / 1000.0)) >= this.Source.LengthSeconds))
        {
          this.ClearPlaybackFinishedInterval();
          finished = true;
        }
      }

      // Reported at most once per read cycle, because the interval is cleared first. It is
      // reported outside the locks, as handlers stop or dispose sounds under their own locks.
      if (finished)
      {
        this.Sound.GetProgressManager().PlaybackFinished();
      }
    }
  }
}
