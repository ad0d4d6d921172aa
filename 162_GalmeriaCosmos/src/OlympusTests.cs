/*
 * Implements the Olympus diagnostic tests run through IDiagnosticsTest. OlympusTest holds the
 * device and turns a false protocol return, or a status other than the one expected, into an
 * IOException. Each test's Run performs its hardware check, writes findings to the supplied
 * TextWriter, and reports failure by throwing. None of the tests here asks for user confirmation.
 * The two SPI echo tests start Aurora, wait up to about 5 seconds for system status 2, and send
 * random data. They match the asynchronous echo response by handle and wait for it on an
 * AutoResetEvent. They always unsubscribe and stop Aurora in a finally block.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Base test for Olympus tests.
    /// Contains verification functions for the false return value and non-zero status on OlympusProtocol.
    /// </summary>
    public class OlympusTest
    {
        /// <summary>
        /// Shared with subclasses, which reach the protocol and CPLD through it on every call.
        /// </summary>
        protected OlympusDevice m_Device;
        protected BackgroundWorker context;


        /// <summary>
        /// Initilizes the base OlympusTest and stores the device param locally.
        /// </summary>
        /// <param name="device">Device to use for commands.</param>
        public OlympusTest(OlympusDevice device)
        {
            m_Device = device;
        }

        /// <summary>
        /// Gets or sets the device in use.
        /// </summary>
        public OlympusDevice Device
        {
            get
            {
                return m_Device;
            }
            set
            {
                m_Device = value;
            }
        }

        /// <summary>
        /// Gets or sets the backgroundworker in use.
        /// </summary>
        protected BackgroundWorker Context
        {
            get
            {
                return context;
            }
            set
            {
                context = value;
            }
        }

        /// <summary>
        /// Valiidates return code and status in responses from OlympusProtocol.
        /// </summary>
        /// <param name="result">Return value from OlympusProtocol method call.</param>
        /// <param name="status">Status value from OlympusProtocol method call.</param>
        /// <param name="expectedStatus">Status value to expect.</param>
        protected static void ValidateOlympus(bool result, byte status, byte expectedStatus)
        {
            // The return value is checked first, so a failed call is reported as such even when
            // its status is also wrong.
            if (!result)
            {
                throw new IOException("OlympusProtocol returned false");
            }
            else if (status != expectedStatus)
            {
                throw new IOException("OlympusProtocol status: " + status + " differs from expected status " + expectedStatus);
            }
        }
    }

    /// <summary>
    /// Olympus diagnostic test to identify devices on the Aurora I2C bus.
    /// </summary>
    internal class OlympusAuroraI2CIdentify : OlympusTest, IDiagnosticsTest
    {
        /// <summary>
        /// Initializes the OlympusTest with access to a device object.
        /// </summary>
        /// <param name="device">Device to use for commands.</param>
        public OlympusAuroraI2CIdentify(OlympusDevice device)
            : base(device)
        {
        }


        /// <summary>
        /// Opens the PIF2 link, reads the identification with an expected status of 0, and closes
        /// the link in the finally block even if the open failed. Byte 9 of the returned payload is
        /// printed, so the reply must hold at least 10 bytes.
        /// </summary>
        public void Run(BackgroundWorker context, DoWorkEventArgs eventArgs, TextWriter output)
        {
            byte status;
            byte[] payload = new byte[0x0b];
            try
            {
                ValidateOlympus(m_Device.GetOlympusProtocol().Pif2Open(out status), status, 0);
                ValidateOlympus(m_Device.GetOlympusProtocol().Pif2GetId(out status, out payload), status, 0);
            }
            finally
            {
                m_Device.GetOlympusProtocol().Pif2Close();
            }

            output.WriteLine("Received identification, FW state 0x" + string.Format("{0:X2}", payload[9]));
        }


        /// <summary>
        /// Every test here returns false, so UserConfirm is not expected to be called and throws if
        /// it is.
        /// </summary>
        public bool RequiresUserConfirm
        {
            get
            {
                return false;
            }
        }

        public void UserConfirm(bool value)
        {
            throw new NotImplementedException();
        }

        public string Name
        {
            get
            {
                return "Aurora I2C identify";
            }
        }
    }

    /// <summary>
    /// Olympus diagnostic test to validate Aurora RF3 with a long echo test.
    /// </summary>
    internal class OlympusAuroraLongSpiEcho : OlympusTest, IDiagnosticsTest
    {
        /// <summary>
        /// Size of both the outgoing buffer and the receive buffer; chunk sizes in Run stay at or
        /// below 120, so they fit.
        /// </summary>
        private const int echoSize = 200;

        /// <summary>
        /// These fields carry the latest matching response from the callback thread to Run.
        /// </summary>
        private byte inDataSize;
        private byte[] inData = new byte[echoSize];
        private byte inStatus;
        private object outHandle;
        private AutoResetEvent ev = new AutoResetEvent(false);




        /// <summary>
        /// Initializes the OlympusTest with access to a device object.
        /// </summary>
        /// <param name="device">Device to use for commands.</param>
        public OlympusAuroraLongSpiEcho(OlympusDevice device)
            : base(device)
        {
        }

        public void Run(BackgroundWorker context, DoWorkEventArgs eventArgs, TextWriter output)
        {
            byte status;

            // Aurora is started and checked before subscribing, so a failed start leaves nothing
            // to clean up.
            ValidateOlympus(m_Device.GetOlympusProtocol().AuroraStart(out status), status, 1);
            m_Device.GetOlympusProtocol().AuroraSystemTestEchoRsp += AuroraSystemTestEchoRsp;
            try
            {

                // 5000 ms in 250 ms steps gives at most 20 status polls, about 5 seconds. The call
                // below passes 0 for both status values, so only its return value is checked.
                int iLoop = 5000;
                while (iLoop > 0)
                {
                    ValidateOlympus(m_Device.GetOlympusProtocol().AuroraSystemGetStatus(out status), 0, 0);
                    if (status == 2)
                        break;
                    Thread.Sleep(250);
                    iLoop -= 250;
                }

                if (status != 2)
                    throw new IOException("SPI link did not establish");

                byte[] echoData = new byte[echoSize];
                Random rand = new Random();
                // chunkout runs 0, 7, ..., 119 and chunkin runs 1, 8, ..., 120, giving 18 × 18 =
                // 324 echoes. Progress goes from 10 at chunkout 0 to 100 at chunkout 119, using
                // integer arithmetic.
                for (byte chunkout = 0; chunkout <= 119; chunkout += 7)
                {
                    context.ReportProgress(90 * chunkout / 119 + 10);
                    for (byte chunkin = 1; chunkin <= 120; chunkin += 7)
                    {
                        // New random bytes for each echo; rand.Next(255) yields 0 to 254.
                        for (int i = 0; i < echoData.Length; i++)
                            echoData[i] = (byte)rand.Next(255);
                        // Cleared before sending so a signal left by an earlier response cannot
                        // satisfy this wait.
                        ev.Reset();
                        m_Device.GetOlympusProtocol().AuroraSystemTestEcho(chunkin, chunkout, echoData, out outHandle);
                        if (! ev.WaitOne(10000))
                            throw new IOException("No response received");
                        ValidateOlympus(true, inStatus, 1);
                        // The reply length must equal chunkin, and only the first min(chunkin,
                        // chunkout) bytes are compared. For example, chunkin 8 with chunkout 0
                        // compares nothing, and chunkin 120 with chunkout 7 compares 7 bytes.
                        if (inDataSize != chunkin)
                            throw new IOException("Echo response length mismatch");
                        for (int k = 0; k < inDataSize && k < chunkout; k++)
                            if (echoData[k] != inData[k])
                                throw new IOException("Echo response data mismatch at offset " + k);
                    }
                }

            }
            finally
            {
                // Runs on success, on timeout and on any mismatch, so the handler never outlives
                // the test and Aurora is always stopped.
                m_Device.GetOlympusProtocol().AuroraSystemTestEchoRsp -= AuroraSystemTestEchoRsp;
                m_Device.GetOlympusProtocol().AuroraStop(out status);
            }
        }

        /// <summary>
        /// Invoked by the protocol, matched to the pending request by reference equality of the
        /// handle. Data is copied only when it fits the buffer; the length and status are recorded
        /// either way, and Run is released.
        /// </summary>
        private void AuroraSystemTestEchoRsp(byte InDataSize, byte[] InData, byte Status, object handle)
        {
            if (handle == outHandle)
            {
                inDataSize = InDataSize;
                if (InDataSize <= inData.Length)
                    Array.Copy(InData, inData, InDataSize);
                inStatus = Status;
                ev.Set();
            }
        }

        public bool RequiresUserConfirm
        {
            get
            {
                return false;
            }
        }

        public void UserConfirm(bool value)
        {
            throw new NotImplementedException();
        }

        public string Name
        {
            get
            {
                return "Aurora RF3 Long SPI echo";
            }
        }
    }


    /// <summary>
    /// Olympus diagnostic test to validate Aurora RF3 with a short echo test.
    /// </summary>
    internal class OlympusAuroraSpiEcho : OlympusTest, IDiagnosticsTest
    {
        /// <summary>
        /// Holds both the 100-byte payload and the expected reply; a single echo is sent with in
        /// and out sizes both 100.
        /// </summary>
        private const int echoSize = 100;

        private byte inDataSize;
        private byte[] inData = new byte[echoSize];
        private byte inStatus;
        private object outHandle;
        private AutoResetEvent ev = new AutoResetEvent(false);




        /// <summary>
        /// Initializes the OlympusTest with access to a device object.
        /// </summary>
        /// <param name="device">Device to use for commands.</param>
        public OlympusAuroraSpiEcho(OlympusDevice device)
            : base(device)
        {
        }

        public void Run(BackgroundWorker context, DoWorkEventArgs eventArgs, TextWriter output)
        {
            byte status;

            ValidateOlympus(m_Device.GetOlympusProtocol().AuroraStart(out status), status, 1);
            m_Device.GetOlympusProtocol().AuroraSystemTestEchoRsp += AuroraSystemTestEchoRsp;
            try
            {

                int iLoop = 5000;
                while (iLoop > 0)
                {
                    ValidateOlympus(m_Device.GetOlympusProtocol().AuroraSystemGetStatus(out status), 0, 0);
                    if (status == 2)
                        break;
                    Thread.Sleep(250);
                    iLoop -= 250;
                }

                if (status != 2)
                    throw new IOException("SPI link did not establish");

                byte[] data = new byte[echoSize];
                Random rand = new Random();
                for (int i = 0; i < data.Length; i++)
                    data[i] = (byte)rand.Next(255);

                ev.Reset();
                // Requests 100 bytes back from 100 sent, so the full payload is compared byte for
                // byte below.
                m_Device.GetOlympusProtocol().AuroraSystemTestEcho(echoSize, echoSize, data, out outHandle);
                if (!ev.WaitOne(10000))
                    throw new IOException("No response received");
                ValidateOlympus(true, inStatus, 1);
                if (inDataSize != data.Length)
                    throw new IOException("Echo response length mismatch");
                for (int i = 0; i < data.Length; i++)
                    if (data[i] != inData[i])
                        throw new IOException("Echo response data mismatch at offset " + i);
            }
            finally
            {
                m_Device.GetOlympusProtocol().AuroraSystemTestEchoRsp -= AuroraSystemTestEchoRsp;
                m_Device.GetOlympusProtocol().AuroraStop(out status);
            }
        }

        private void AuroraSystemTestEchoRsp(byte InDataSize, byte[] InData, byte Status, object handle)
        {
            if (handle == outHandle)
            {
                inDataSize = InDataSize;
                if (InDataSize <= inData.Length)
                    Array.Copy(InData, inData, InDataSize);
                inStatus = Status;
                ev.Set();
            }
        }

        public bool RequiresUserConfirm
        {
            get
            {
                return false;
            }
        }

        public void UserConfirm(bool value)
        {
            throw new NotImplementedException();
        }

        public string Name
        {
            get
            {
                return "Aurora RF3 SPI echo";
            }
        }
    }


    /// <summary>
    /// Olympus diagnostic test to identify CPLD on I2C bus.
    /// </summary>
    internal class OlympusCpldI2CIdentify : OlympusTest, IDiagnosticsTest
    {
        /// <summary>
        /// Initializes the OlympusTest with access to a device object.
        /// </summary>
        /// <param name="device">Device to use for commands.</param>
        public OlympusCpldI2CIdentify(OlympusDevice device)
            : base(device)
        {
        }

        /// <summary>
        /// Opens the CPLD, reads its 4-byte device id, its I2C address and its 4 version bytes,
        /// then closes it before printing. The version bytes are decoded with the platform default
        /// encoding.
        /// </summary>
        public void Run(BackgroundWorker context, DoWorkEventArgs eventArgs, TextWriter output)
        {

            byte[] dev_id = new byte[4];
            byte address;
            byte[] ver_data = new byte[4];

            m_Device.Cpld.Open();
            m_Device.Cpld.Identify(out dev_id, out address);
            m_Device.Cpld.Version(out ver_data);
            String ver = System.Text.Encoding.Default.GetString(ver_data);
            m_Device.Cpld.Close();
            output.WriteLine("Received identification, device id: " +
                string.Format("0x{0:X2} 0x{1:X2} 0x{2:X2} 0x{3:X2}", dev_id[0], dev_id[1], dev_id[2], dev_id[3]));
            output.WriteLine("Identification was read at I2c address: " +
                string.Format("0x{0:X2}", address));


            output.WriteLine("Received identification, CPLD code version: " + ver);

        }

        public bool RequiresUserConfirm
        {
            get
            {
                return false;
            }
        }

        public void UserConfirm(bool value)
        {
            throw new NotImplementedException();
        }

        public string Name
        {
            get
            {
                return "CPLD I2C identify";
            }
        }
    }

    /// <summary>
    /// Olympus diagnostic to tell CPLD that flash programming is completed.
    /// </summary>
    internal class OlympusCpldProgramDone : OlympusTest, IDiagnosticsTest
    {
        /// <summary>
        /// Initializes the OlympusTest with access to a device object.
        /// </summary>
        /// <param name="device">Device to use for commands.</param>
        public OlympusCpldProgramDone(OlympusDevice device)
            : base(device)
        {
        }

        /// <summary>
        /// Open, signal flash programming done, close; nothing is written to output, so passing
        /// means no exception was thrown.
        /// </summary>
        public void Run(BackgroundWorker context, DoWorkEventArgs eventArgs, TextWriter output)
        {
            m_Device.Cpld.Open();
            m_Device.Cpld.FlashProgramDone();
            m_Device.Cpld.Close();
        }

        public bool RequiresUserConfirm
        {
            get
            {
                return false;
            }
        }

        public void UserConfirm(bool value)
        {
            throw new NotImplementedException();
        }

        public string Name
        {
            get
            {
                return "CPLD Programming Done";
            }
        }
    }

}
