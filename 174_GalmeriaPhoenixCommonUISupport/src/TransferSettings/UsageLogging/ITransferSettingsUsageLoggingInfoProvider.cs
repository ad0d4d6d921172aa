/*
 * Gathers instrument parameters and gain figures for transfer-settings usage logs, given the
 * source and target session ids.
 */
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings.UsageLogging
{
  public interface ITransferSettingsUsageLoggingInfoProvider
  {
    TransferSettingsHIParameters GetHIParameters(string sourceSessionId, string targetSessionId);

    TransferSettingsGain GetTransferSettingsGain(string sourceSessionId, string targetSessionId);
  }
}
