/*
 * Self-typed PhoenixEvent pairing a fitting session id with the MeasurementMethod value now in
 * effect, both set by the sender.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class AutoFitMeasurementMethodChangedEvent : PhoenixEvent<AutoFitMeasurementMethodChangedEvent>
  {
    public string FittingSessionId { get; set; }

    public MeasurementMethod MeasurementMethod { get; set; }
  }
}
