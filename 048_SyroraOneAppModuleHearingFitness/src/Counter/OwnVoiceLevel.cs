/*
 * Immutable set of three optional durations, one per signal-noise tier, with the same shape as
 * EnvironmentLevel. Null stays distinct from TimeSpan.Zero.
 */
namespace Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;

public sealed class OwnVoiceLevel
{
  public OwnVoiceLevel(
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
