namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings
{
  public enum TransferSettingsState
  {
    /// <summary>
    /// Before is zero, so an unset state reads as not yet started.
    /// </summary>
    Before,
    InProgress,
    Completed,
    // 179's transfer wizard and step 2: the buttons change while the transfer is InProcess and step 2 is busy while Preparing
    // (both as InProgress, which the target session manager sets while it calculates); step 2 calculates only when Idle (no transfer
    // started: as Before); the target preview is active in every state but Unavailable (a state of its own)
    InProcess = InProgress,
    Preparing = InProgress,
    Idle = Before,
    Unavailable = 3
  }
}
