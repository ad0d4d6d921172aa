/*
 * Immutable group of three OwnVoiceLevel objects, one for each of the low, medium and high levels,
 * set once by the constructor.
 */
namespace Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;

public sealed class OwnVoice
{
  public OwnVoice(
    OwnVoiceLevel levelLow,
    OwnVoiceLevel levelMedium,
    OwnVoiceLevel levelHigh
  )
  {
    LevelLow = levelLow;
    LevelMedium = levelMedium;
    LevelHigh = levelHigh;
  }

  public OwnVoiceLevel LevelLow { get; }
  public OwnVoiceLevel LevelMedium { get; }
  public OwnVoiceLevel LevelHigh { get; }
}
