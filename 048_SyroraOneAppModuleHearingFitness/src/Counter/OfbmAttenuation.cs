/*
 * Immutable set of three optional durations, one for each attenuation range in dB that the
 * property names give. Any of them may be null.
 */
namespace Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;

public sealed class OfbmAttenuation
{
  public OfbmAttenuation(
    TimeSpan? from01To03dB,
    TimeSpan? from03To06dB,
    TimeSpan? moreThan06dB
  )
  {
    From01To03dB = from01To03dB;
    From03To06dB = from03To06dB;
    MoreThan06dB = moreThan06dB;
  }

  public TimeSpan? From01To03dB { get; }
  public TimeSpan? From03To06dB { get; }
  public TimeSpan? MoreThan06dB { get; }
}
