using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings;

/// <summary>
/// Ensures that transfer settings preconditions are met.
/// </summary>
public interface ITransferSettingsPrerequisitesSetter
{
  /// <summary>
  /// Makes sure that after transferring program settings Program1 is set.
  /// </summary>
  /// <remarks>
  /// No action is taken for fittings except for advanced fittings and AOC fittings without program1
  /// (where Program2 is saved as program1 simulating program1).
  /// </remarks>
  /// <param name="sessionId">session to propagate program to be set</param>
  void EnsureProgram1IsSet(string sessionId);
}
