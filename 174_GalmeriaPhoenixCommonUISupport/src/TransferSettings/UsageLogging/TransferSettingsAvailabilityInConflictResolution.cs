namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings.UsageLogging;

/// <summary>
/// Available is zero, the default when no state is set.
/// </summary>
public enum TransferSettingsAvailabilityInConflictResolution
{
  Available,
  NotAvailable,
  Chosen
}
