/*
 * Usage-logging calls for transfer settings. They record when transfer became available between
 * source and target instruments, failed precondition validation with its status, and availability
 * state during conflict resolution with an optional message.
 */
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsManager;

namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings.UsageLogging
{
  public interface ITransferSettingsUsageLogger
  {
    void LogTransferSettingsBecameAvailable(Sideable<InstrumentKey> sourceInstrument, Sideable<InstrumentKey> targetInstrument);
    void LogPreconditionValidationFailed(TransferSettingsValidationStatus validationStatus);
    void LogTransferSettingsAvailabilityInConflictResolution(string sourceSessionId, string targetSessionId,
      TransferSettingsAvailabilityInConflictResolution state, string message = null);
  }
}
