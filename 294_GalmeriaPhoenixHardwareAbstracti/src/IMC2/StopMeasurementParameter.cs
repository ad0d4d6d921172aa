/*
 * Values 0–3 select the stop variant passed to StopMeasurement.
 */
using Himsa.IMC2.DataDefinitions;
using Himsa.Noah.IMC;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2
{
    public enum StopMeasurementParameter
    {
        Wait,
        NoWait,
        StopTubeCalibration,
        StopEqualization
    }
}
