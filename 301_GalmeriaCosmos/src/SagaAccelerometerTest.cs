/*
 * Runs the device's accelerometer self-test once as a diagnostics test that needs no operator
 * input.
 */
using System.ComponentModel;
using System.IO;

namespace Galmeria.Cosmos
{
    class SagaAccelerometerTest : OlympusTest, IDiagnosticsTest
    {
        public SagaAccelerometerTest(SagaDevice device)
            :base(device as OlympusDevice)
        {
            m_SagaDevice = device;
        }

        public void Run(BackgroundWorker context, DoWorkEventArgs eventArgs, TextWriter output)
        {
            byte status;
            // The transport result and the returned status byte go to ValidateOlympus, with
            // NEWT.ExitStatus.OK as the expected status, and the outcome is decided there.
            ValidateOlympus(m_SagaDevice.GetProtocol().ServiceAccelerometerSelfTest(out status), status, (byte)NEWT.ExitStatus.OK);
        }

        public bool RequiresUserConfirm
        {
            get { return false; }
        }

        public void UserConfirm(bool value)
        {
        }

        public string Name
        {
            get { return "Accelerometer Verification"; }
        }

        SagaDevice m_SagaDevice;
    }
}
