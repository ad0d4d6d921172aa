/*
 * Contract for an in-situ noise level meter with calibration and start/stop control, reporting
 * readings and calibration results through two events.
 */
namespace Galmeria.Phoenix.CommonUI.Support.InSituAudiometry
{
  public interface IInSituNoiseLevelIndicator
  {
    event EventHandler<InSituNoiseLevelEventArgs> NoiseLevelChanged;

    event EventHandler<InSituNoiseLevelCalibrationEventArgs> Calibrated;

    void Calibrate();
    void StartExecution();
    void StopExecution();
  }
}
