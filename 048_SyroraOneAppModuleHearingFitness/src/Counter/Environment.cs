/*
 * Immutable group of three EnvironmentLevel objects, one for each of the low, medium and high
 * levels, stored as given and never reassigned.
 */
namespace Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;

public sealed class Environment
{
  public Environment(
    EnvironmentLevel levelLow,
    EnvironmentLevel levelMedium,
    EnvironmentLevel levelHigh
  )
  {
    LevelLow = levelLow;
    LevelMedium = levelMedium;
    LevelHigh = levelHigh;
  }

  public EnvironmentLevel LevelLow { get; }
  public EnvironmentLevel LevelMedium { get; }
  public EnvironmentLevel LevelHigh { get; }
}
