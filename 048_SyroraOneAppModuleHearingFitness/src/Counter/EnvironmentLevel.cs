/*
 * Immutable set of three optional durations, one per signal-noise tier. Each may be null, which is
 * a different value from TimeSpan.Zero.
 */
namespace Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;

public sealed class EnvironmentLevel
{
  public EnvironmentLevel(
    TimeSpan? signalNoiseLow,
    TimeSpan? signalNoiseMedium,
    TimeSpan? signalNoiseHigh
  )
  {
    SignalNoiseLow = signalNoiseLow;
    SignalNoiseMedium = signalNoiseMedium;
    SignalNoiseHigh = signalNoiseHigh;
  }

  public TimeSpan? SignalNoiseLow { get; }
  public TimeSpan? SignalNoiseMedium { get; }
  public TimeSpan? SignalNoiseHigh { get; }
}
