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
  // 179's in-situ audiometry view model: entering and leaving (disabling) the mode as the base asks, and a reset and a
  // refresh of its own
  Enter = EnterIsaMode,
  Disable = ExitIsaMode,
  Reset = 4,
  Refresh = 5
}
