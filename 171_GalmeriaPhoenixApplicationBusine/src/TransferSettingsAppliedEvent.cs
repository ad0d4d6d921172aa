/*
 * Self-typed PhoenixEvent whose single payload field is the fitting session id string.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class TransferSettingsAppliedEvent : PhoenixEvent<TransferSettingsAppliedEvent>
  {
    public string FittingSessionId { get; set; }
  }
}
