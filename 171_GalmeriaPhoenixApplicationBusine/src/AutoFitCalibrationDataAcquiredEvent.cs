/*
 * Self-typed PhoenixEvent carrying a fitting session id and a calibration date wrapped in
 * Sideable, where each date may be null.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class AutoFitCalibrationDataAcquiredEvent : PhoenixEvent<AutoFitCalibrationDataAcquiredEvent>
  {
    public string FittingSessionId { get; set; }

    public Sideable<DateTime?> CalibrationDate { get; set; }
  }
}
