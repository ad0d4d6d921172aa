using System;
using System.Threading;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Olympus Rf test
    /// </summary>
    public partial class OlympusAuroraRFTest : IDeveloperAuroraRFTest
    {
        /// <summary>
        /// Check on command status
        /// </summary>
        /// <param name="Status">true/false</param>
        public delegate bool IsReadyCommandDelegate(out byte Status);
        /// <summary>
        /// The RF test object holds no mode check of its own, so callers must ensure the device is
        /// in a state that accepts these commands.
        /// </summary>
        private OlympusDevice m_Device = null;

        /// <summary>
        /// Milliseconds StartOBLEOutput waits for the link before starting output.
        /// </summary>
        private const int m_ResponseTimeout = 2000;
        /// <summary>
        /// Nothing in this class sets this event, so WaitOne always runs the full timeout;
        /// StartOBLEOutput therefore takes at least 2000 ms.
        /// </summary>
        private AutoResetEvent m_ResponseEvent = new AutoResetEvent(false);


        /// <summary>
        /// Construction
        /// </summary>
        /// <param name="device">Connected Cosmos device</param>
        public OlympusAuroraRFTest(OlympusDevice device)
        {
           m_Device = device;
        }

        /// <summary>
        /// Subscribe to DTM events
        /// </summary>
        /// <param name="StopRsp">DTM Stopped</param>
        /// <param name="StartRsp">DTM Started</param>
        /// <param name="StartTxRsp">DTM Start TX test</param>
        /// <param name="StartRxRsp">DTM start RX test</param>
        /// <param name="EndTestRsp">DTM Ended</param>
        public void Initialize(DTMTestStopRsp StopRsp, DTMTestStartRsp StartRsp, DTMTestStartTxTestRsp StartTxRsp, DTMTestStartRxTestRsp StartRxRsp, DTMTestEndTestRsp EndTestRsp)
        {
            // Every call adds the handlers again, so calling Initialize twice delivers each event
            // twice. A null argument throws NullReferenceException here, after earlier
            // subscriptions were already added.
            m_Device.GetOlympusProtocol().AuroraDTMTestEndTestRsp += EndTestRsp.Invoke;
            m_Device.GetOlympusProtocol().AuroraDTMTestStartRsp += StartRsp.Invoke;
            m_Device.GetOlympusProtocol().AuroraDTMTestStartRxTestRsp += StartRxRsp.Invoke;
            m_Device.GetOlympusProtocol().AuroraDTMTestStartTxTestRsp += StartTxRsp.Invoke;
            m_Device.GetOlympusProtocol().AuroraDTMTestStopRsp += StopRsp.Invoke;
        }

        /// <summary>
        /// End DTM operation
        /// </summary>
        /// <param name="Handle">Handle</param>
        /// <returns>Successfully ended</returns>
        public bool DTMEndTest(out object Handle)
        {
            return m_Device.GetOlympusProtocol().AuroraDTMTestEndTest(out Handle);
        }

        /// <summary>
        /// Start DTM
        /// </summary>
        /// <param name="Handle">Handle</param>
        /// <returns>Successfully started</returns>
        public bool DTMTestStart(out object Handle)
        {
            return m_Device.GetOlympusProtocol().AuroraDTMTestStart(out Handle);
        }

        /// <summary>
        /// Stop  DTM
        /// </summary>
        /// <param name="Handle">Handle</param>
        /// <returns>Successfully stopped</returns>
        public bool DTMTestStop(out object Handle)
        {
            return m_Device.GetOlympusProtocol().AuroraDTMTestStop(out Handle);
        }

        /// <summary>
        /// Set Gecko parameters
        /// </summary>
        /// <param name="TxInfinite">Infinite Tx</param>
        /// <param name="RxInfinite">Infinite Rx</param>
        /// <param name="MaxPacketSize">Packet Size</param>
        /// <param name="TxRFBank">TX RF Bank</param>
        /// <param name="RxRFBank">RX RF Bank</param>
        /// <param name="AccessAddress">Access address</param>
        /// <param name="PreambleType">Preample type</param>
        /// <param name="PreambleLength">Preample length</param>
        /// <param name="PreamblePattern">Preamble pattern</param>
        /// <param name="ExternalPAPowerMode">External PA power mode</param>
        /// <param name="Status">Status</param>
        /// <returns>Successfully configured</returns>
        public bool DTMSetGeckoParameters(
          byte TxInfinite,
          byte RxInfinite,
          byte MaxPacketSize,
          byte TxRFBank,
          byte RxRFBank,
          byte[] AccessAddress,
          byte PreambleType,
          byte PreambleLength,
          byte PreamblePattern,
          byte ExternalPAPowerMode,
          out byte Status)
        {
            return m_Device.GetOlympusProtocol().AuroraDTMTestSetGeckoParameters(
                TxInfinite,
                RxInfinite,
                MaxPacketSize,
                TxRFBank,
                RxRFBank,
                AccessAddress,
                PreambleType,
                PreambleLength,
                PreamblePattern,
                ExternalPAPowerMode,
                out Status);
        }

        /// <summary>
        /// Start receive test
        /// </summary>
        /// <param name="RxFrequency">Frequency</param>
        /// <param name="Handle">Handle</param>
        /// <returns>Successfully started</returns>
        public bool DTMStartRXTest(byte RxFrequency, out object Handle)
        {
            return m_Device.GetOlympusProtocol().AuroraDTMTestStartRxTest(RxFrequency, out Handle);
        }

        /// <summary>
        /// Start TX test
        /// </summary>
        /// <param name="TxFrequency">Frequency</param>
        /// <param name="PayloadLength">Payload length</param>
        /// <param name="PayloadPattern">Payload pattern</param>
        /// <param name="Handle">Handle</param>
        /// <returns>Started</returns>
        public bool DTMStartTXTest(
          byte TxFrequency,
          byte PayloadLength,
          byte PayloadPattern,
          out object Handle)
        {
            return m_Device.GetOlympusProtocol().AuroraDTMTestStartTxTest(
                TxFrequency,
                PayloadLength,
                PayloadPattern,
                out Handle);
        }

        /// <summary>
        /// Reboot Aurora
        /// </summary>
        /// <returns>Successfully </returns>
        public bool RebootAurora()
        {
            // Opens the control FSM and then requests a boot. Any nonzero status counts as success
            // here, unlike the 0x01 checks elsewhere.
            byte Status;
            m_Device.GetOlympusProtocol().AuroraControlFSMOpen(out Status);
            if (Status == (byte)0x00)
            {
                return false;
            }

            // Skipped when opening fails, so a boot is only requested on an open FSM.
            m_Device.GetOlympusProtocol().AuroraControlFSMRequestBoot(out Status);
            if (Status == (byte)0x00)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Wait for ready
        /// </summary>
        /// <param name="IsReadyCommand">Is Ready command</param>
        /// <param name="NumberOfRetries">Number of retries</param>
        /// <param name="WaitingTimeBetweenRetries">Waiting time in ms</param>
        /// <returns>Ready</returns>
        public bool WaitForReady(IsReadyCommandDelegate IsReadyCommand, int NumberOfRetries, int WaitingTimeBetweenRetries)
        {
            byte Status;

            // Polls at most NumberOfRetries times and sleeps after each miss, also after the last
            // one; with 5 retries and 100 ms that is up to 500 ms of sleep. Zero or negative
            // retries return false at once without polling.
            for (int Retry = 0; Retry < NumberOfRetries; Retry++)
            {
                // The delegate's bool return is ignored; only Status 0x01 means ready.
                IsReadyCommand(out Status);

                if (Status == (byte)0x01)
                {
                    return true;
                }

                System.Threading.Thread.Sleep(WaitingTimeBetweenRetries);
            }

            return false;
        }

        /// <summary>
        /// Clear BLE pairings
        /// </summary>
        /// <returns>Pairings cleared</returns>
        public bool ClearBLEPairings()
        {
            // Same rule as the connection class: only 0x01 counts as cleared.
            byte Status = 0;
            m_Device.GetOlympusProtocol().AuroraConnectionLinksBLEPairingClear(out Status);

            if (Status != (byte)0x01)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Start OBLE output
        /// </summary>
        /// <param name="Content">Content</param>
        /// <param name="Codec">Codec</param>
        /// <param name="Rate">Rate</param>
        /// <param name="Channels">Channel</param>
        /// <param name="StringStatus">String status</param>
        /// <param name="Handle">Handle</param>
        /// <returns>Output started</returns>
        public bool StartOBLEOutput(byte Content, byte Codec, byte Rate, byte Channels, out string StringStatus, out object Handle)
        {
            byte Status = 0;
            bool ReturnStatus = true;

            // Starts empty so a link failure message can be prefixed to the output result below.
            StringStatus = "";

            // Link
            m_Device.GetOlympusProtocol().AuroraConnectionLinksBLEStart(out Status);
            // A link failure is recorded but does not stop the sequence; the output start is still
            // attempted and the overall result stays false.
            if (Status == (byte)0x00)
            {
                StringStatus = "Failed to Start Link BLE";
                ReturnStatus = false;
            }

            // Wait for Link
            m_ResponseEvent.WaitOne(m_ResponseTimeout);

            // Start
            ReturnStatus &= m_Device.GetOlympusProtocol().AuroraAudioAudioStartOutputOBLE(Content, Codec, Rate, Channels, out Handle);
            // On success the link failure text is overwritten, but that only happens when
            // ReturnStatus is still true, so the link must have started.
            if (ReturnStatus == false)
            {
                // Appended so a link failure and an output failure appear together in one string.
                StringStatus += "Failed to Start Output OBLE";
            }
            else
            {
                StringStatus = " Start Output OBLE OK";
            }

            return ReturnStatus;
        }

        /// <summary>
        /// Stop OBLE output
        /// </summary>
        /// <returns>Stopped successfully</returns>
        public bool StopOBLEOutput()
        {
            byte Status = 0;
            m_Device.GetOlympusProtocol().AuroraConnectionLinksBLEStop(out Status);

            // Only 0x01 counts as a stopped link.
            if (Status != (byte)0x01)
            {
                return false;
            }

            return true;
        }
    }
}
