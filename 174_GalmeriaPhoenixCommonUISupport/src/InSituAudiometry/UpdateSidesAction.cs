namespace Galmeria.Phoenix.CommonUI.Support.InSituAudiometry;

/// <summary>
/// Specifies an action that should be performed on a side using ISA interface
/// </summary>
public enum UpdateSidesAction
{
  ForceEnterIsaMode,
  EnterIsaMode,
  ExitIsaMode,
  /// <summary>
  /// Leaves ISA mode heading to the noise level meter, unlike plain ExitIsaMode.
  /// </summary>
  ExitIsaModeToNoiseLevelMeter,
}
