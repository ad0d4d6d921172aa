/*
 * Sends the tube calibration start request to the server facade as a numbered command.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2;

using Himsa.IMC2.DataDefinitions;

/// <summary>
/// Communicates TubeCalibration commands to IMC2ServerOffice.
/// </summary>
internal class NoahIMC2CalibrationClient
{
  private const int StartTubeCalibrationCommand = 48;

  private readonly NoahIMC2ServerFacade imcServerFacade;

  public NoahIMC2CalibrationClient(NoahIMC2ServerFacade imcServerFacade)
  {
    this.imcServerFacade = imcServerFacade;
  }

  public IMC2RetParam StartTubeCalibration(ProbeCalibration probeCalibration)
  {
    // SendCommand takes its parameter as an object by ref, so the value is boxed into a local
    // first.
    object par = probeCalibration;
    return this.imcServerFacade.SendCommand(StartTubeCalibrationCommand, ref par, 0);
  }
}
