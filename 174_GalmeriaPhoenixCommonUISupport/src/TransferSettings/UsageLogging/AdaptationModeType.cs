/*
 * Adaptation modes recorded in transfer-settings usage logs, with an Unknown fallback.
 */
namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings.UsageLogging
{
  public enum AdaptationModeType
  {
    Manual,
    Auto,
    Pause,
    Unknown
  }
}
