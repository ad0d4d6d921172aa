/*
 * Self-typed PhoenixEvent pairing a fitting session id with the TransferSettingsCompletedResult of
 * the transfer.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class TransferSettingsCompletedEvent : PhoenixEvent<TransferSettingsCompletedEvent>
  {
    public string FittingSessionId { get; set; }

    public TransferSettingsCompletedResult CompletedResult { get; set; }
  }
}
