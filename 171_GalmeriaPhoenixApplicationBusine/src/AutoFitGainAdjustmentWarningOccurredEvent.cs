/*
 * Self-typed PhoenixEvent pairing a fitting session id with the GainAdjustmentWarning value it
 * reports; both properties are freely settable.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.AutoFit;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class AutoFitGainAdjustmentWarningOccurredEvent : PhoenixEvent<AutoFitGainAdjustmentWarningOccurredEvent>
  {
    public string FittingSessionId { get; set; }

    public GainAdjustmentWarning GainAdjustmentWarning { get; set; }
  }
}
