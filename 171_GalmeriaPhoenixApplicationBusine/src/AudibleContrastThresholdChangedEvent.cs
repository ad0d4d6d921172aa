/*
 * Derives from PhoenixEvent with itself as the type argument and carries a fitting session id, an
 * optional double value and a modification DateTime.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class AudibleContrastThresholdChangedEvent : PhoenixEvent<AudibleContrastThresholdChangedEvent>
  {
    public string FittingSessionId { get; set; }

    public double? Value { get; set; }

    public DateTime ModificationDate { get; set; }
  }
}
