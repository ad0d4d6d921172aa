namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings.UsageLogging;

/// <summary>
/// Available is zero, the default when no state is set.
/// </summary>
public enum TransferSettingsAvailabilityInConflictResolution
{
  Available,
  NotAvailable,
  Chosen,
  // 179's SelectSettingsStepViewModel logs the transfer settings chosen on a side under this name
  Selected = Chosen
}
