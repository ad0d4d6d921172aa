/*
 * Self-typed PhoenixEvent naming a fitting session, the AutoFitCapability it concerns and the
 * AutoFitCapabilityValue that capability now holds.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.AutoFit;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class AutoFitCapabilityChangedEvent : PhoenixEvent<AutoFitCapabilityChangedEvent>
  {
    public string FittingSessionId { get; set; }

    public AutoFitCapability Capability { get; set; }

    public AutoFitCapabilityValue NewValue { get; set; }
  }
}
