/*
 * Outcomes a hearing-instrument firmware upgrade reports: detection, progress, success or failure.
 */
namespace Galmeria.Phoenix.CommonUI.Support.HiFirmwareUpgrade
{
  public enum HIUpgradeStatus
  {
    Detected,
    UpdateSucceeded,
    UpdateFailed,
    InProgress,
    DetectFailed
  }
}
