namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings
{
  public enum TransferSettingsState
  {
    /// <summary>
    /// Before is zero, so an unset state reads as not yet started.
    /// </summary>
    Before,
    InProgress,
    Completed
  }
}
