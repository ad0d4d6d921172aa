
/*
 * Builds the Saga diagnostics set: when the base test list is present, the mechanics test and then
 * the accelerometer test are appended to it.
 */
namespace Galmeria.Cosmos
{
    public class SagaDiagnostics : OlympusDiagnostics
    {
        public SagaDiagnostics(SagaDevice device)
            : base(device as OlympusDevice)
        {
            if (tests != null)
            {
                tests.Add(new SagaMechanicsTest(device));
                tests.Add(new SagaAccelerometerTest(device));
            }
        }
    }
}
