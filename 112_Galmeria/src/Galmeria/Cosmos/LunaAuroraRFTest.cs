using System;

using System.Threading;

namespace Galmeria.Cosmos
{
    public partial class LunaDeveloper
    {
        /// <summary>
        /// Aurora DTM radio tests, BLE pairing and OBLE output. Most calls pass straight to the
        /// protocol, and responses arrive through the sinks given to Initialize.
        /// </summary>
        private partial class LunaAuroraRFTest : IDeveloperAuroraRFTest
        {
            #region Member Variables
            private LunaDevice m_Device = null;

            /// <summary>
            /// Used only as the pause length in StartOBLEOutput.
            /// </summary>
            private const int m_ResponseTimeout = 2000;

            /// <summary>
            /// Nothing in this class sets this event, so every wait on it runs for its full
            /// timeout.
            /// </summary>
            private AutoResetEvent m_ResponseEvent = new AutoResetEvent(false);
            #endregion
            #region Constructor
            public LunaAuroraRFTest(LunaDevice device)
            {
                m_Device = device;
            }
            #endregion
            #region Public Methods
            /// <summary>
            /// Hooks all the responses to the given event sinks
            /// </summary>
            /// <param name="StopRsp"></param>
            /// <param name="StartRsp"></param>
            /// <param name="StartTxRsp"></param>
            /// <param name="StartRxRsp"></param>
            /// <param name="EndTestRsp"></param>
            public void Initialize(DTMTestStopRsp StopRsp, DTMTestStartRsp StartRsp,
                DTMTestStartTxTestRsp StartTxRsp, DTMTestStartRxTestRsp StartRxRsp,
                DTMTestEndTestRsp EndTestRsp)
            {
                // Each call adds another subscription, and nothing here removes them, so a second
                // Initialize delivers each response twice. Because Invoke is wrapped in a new
                // delegate, removing the original delegates would not detach these handlers.
                m_Device.GetProtocol().AuroraDTMTestEndTestRsp += EndTestRsp.Invoke;
                m_Device.GetProtocol().AuroraDTMTestStartRsp += StartRsp.Invoke;
                m_Device.GetProtocol().AuroraDTMTestStartRxTestRsp += StartRxRsp.Invoke;
                m_Device.GetProtocol().AuroraDTMTestStartTxTestRsp += StartTxRsp.Invoke;
                m_Device.GetProtocol().AuroraDTMTestStopRsp += StopRsp.Invoke;
            }

            /// <summary>
            /// Stops the DTM Test
            /// </summary>
            /// <param name="Handle">unique identifier</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool DTMEndTest(out object Handle)
            {
                return m_Device.GetProtocol().AuroraDTMTestEndTest(out Handle);
            }
            /// <summary>
            /// Starts Aurora DTM Test
            /// </summary>
            /// <param name="Handle">unique identifier</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool DTMTestStart(out object Handle)
            {
                return m_Device.GetProtocol().AuroraDTMTestStart(out Handle);
            }
            /// <summary>
            /// Stops Aurora DTM test
            /// </summary>
            /// <param name="Handle">unique identifier</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool DTMTestStop(out object Handle)
            {
                return m_Device.GetProtocol().AuroraDTMTestStop(out Handle);
            }
            /// <summary>
            /// Sets parameters for DTM test
            /// </summary>
            /// <param name="TxInfinite">When set this parameter disables the TX chain timeout (maximum allowed packet duration)</param>
            /// <param name="RxInfinite">When set this parameter instructs the CSR6000 to continuously process incoming packets</param>
            /// <param name="TxRFBank">BLE output power</param>
            /// <param name="RxRFBank">BLE gain setting</param>
            /// <param name="AccessAddress">Defines the DTM link layer Access Address in “Big Endian” (most significant byte first) format array[0] = MSB</param>
            /// <param name="PreambleType">DTM link layer preamble type</param>
            /// <param name="PreambleLength">Length (and content) of DTM link layer preamble</param>
            /// <param name="PreamblePattern">Length (and content) of DTM link layer preamble</param>
            /// <param name="ExternalPAPowerMode">SLB6001 External PA mode</param>
            /// <param name="Status">returns state after call
            /// 0: SUCCESS 1: FAILURE 0xD3: INVALID_ARG_2</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool DTMSetGeckoParameters(byte TxInfinite, byte RxInfinite, byte MaxPacketSize,
                byte TxRFBank, byte RxRFBank, byte[] AccessAddress, byte PreambleType, byte PreambleLength, 
                byte PreamblePattern, byte ExternalPAPowerMode, out byte Status)
            {
                // All values, including MaxPacketSize, are passed on unchanged, and range checks
                // are left to the device.
                return m_Device.GetProtocol().AuroraDTMTestSetGeckoParameters(TxInfinite, RxInfinite, MaxPacketSize, 
                    TxRFBank, RxRFBank, AccessAddress, PreambleType, PreambleLength, PreamblePattern,
                    ExternalPAPowerMode, out Status);
            }
            /// <summary>
            /// Starts DTM RX Test for Aurora
            /// </summary>
            /// <param name="RxFrequency">channel frequency in MHz, minus 2402 MHz (equivalent to DTM channel
            /// 00 - 39) The allowed range is 0 -- 14</param>
            /// <param name="Handle">unique identifier</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool DTMStartRXTest(byte RxFrequency, out object Handle)
            {
                return m_Device.GetProtocol().AuroraDTMTestStartRxTest(RxFrequency, out Handle);
            }
            /// <summary>
            /// Starts DTM TX Test for Aurora
            /// </summary>
            /// <param name="TxFrequency">channel frequency in MHz, minus 2402 MHz (equivalent to DTM channel
            /// 00 - 39) The allowed range is 0 -- 14</param>
            /// <param name="PayloadLength">payload length in octets The allowed range is 0 -- 37</param>
            /// <param name="PayloadPattern">payload data pattern as defined below in payload pattern
            /// table The allowed range is 0 -- 3</param>
            /// <param name="Handle">unique identifier</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool DTMStartTXTest(byte TxFrequency, byte PayloadLength, byte PayloadPattern, out object Handle)
            {
                return m_Device.GetProtocol().AuroraDTMTestStartTxTest(TxFrequency, PayloadLength, PayloadPattern, out Handle);
            }
            /// <summary>
            /// Requests a reboot of the Aurora
            /// </summary>
            /// <returns></returns>
            public bool RebootAurora()
            {
                byte SystemResponse;
                // Open must report nonzero before the boot request is sent, and 0 from either step
                // is failure. The return values of both calls are not checked.
                m_Device.GetProtocol().AuroraControlFSMOpen(out SystemResponse);
                if (SystemResponse == 0)
                {
                    return false;
                }
                else
                {
                    m_Device.GetProtocol().AuroraControlFSMRequestBoot(out SystemResponse);
                    if (SystemResponse == 0)
                    {
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// Public so callers can pass any status query. Only status 1 counts as ready.
            /// </summary>
            public delegate bool IsReadyCommandDelegate(out byte Status);
            /// <summary>
            /// Wait for specified time periode for the status
            /// </summary>
            /// <param name="IsReadyCommand">delegate to command for querying the status</param>
            /// <param name="NumberOfRetries">how often shall we retry</param>
            /// <param name="WaitingTimeBetweenRetries">wait between retries</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool WaitForReady(IsReadyCommandDelegate IsReadyCommand, int NumberOfRetries, int WaitingTimeBetweenRetries)
            {
                byte Status;
                // The worst case is NumberOfRetries × WaitingTimeBetweenRetries, e.g. 10 tries at
                // 2000 ms is 20 s. The query's return value is ignored.
                for (int iTryCount = 0; iTryCount < NumberOfRetries; iTryCount++)
                {
                    IsReadyCommand(out Status);
                    if (Status == 1) //Device is in run mode
                    {
                        return true;
                    }
                    Thread.Sleep(WaitingTimeBetweenRetries);
                }
                return false;
            }
            /// <summary>
            /// Removes BLE Pairings
            /// </summary>
            /// <returns>true if successful, otherwise false</returns>
            public bool ClearBLEPairings()
            {
                byte Status = 0;
                // Only status 1 means the pairings were cleared. Every other value is a failure.
                m_Device.GetProtocol().AuroraConnectionLinksBLEPairingClear(out Status);
                if (Status != 1)
                    return false;
                return true;
            }
            /// <summary>
            /// Starts OBLE Output
            /// </summary>
            /// <param name="Content">Content to be send via OBLE</param>
            /// <param name="Codec">Codec to be used</param>
            /// <param name="Rate">Sampling rate</param>
            /// <param name="Channels">Used channels </param>
            /// <param name="StringStatus">String representing the status of the call</param>
            /// <param name="Handle">unique identifier</param>
            /// <returns>true if successful, otherwise false</returns>
            public bool StartOBLEOutput(byte Content, byte Codec, byte Rate, byte Channels, out string StringStatus, out object Handle)
            {
                byte Status = 0;
                bool Res = true;
                StringStatus = "";
                // A failed BLE link start is recorded, but the OBLE output start is still
                // attempted. The overall result is false either way.
                m_Device.GetProtocol().AuroraConnectionLinksBLEStart(out Status);
                if (Status == 0)
                {
                    StringStatus = "Failed to Start Link BLE";
                    Res = false;
                }
                // Acts as a fixed 2 s pause between starting the link and starting the output.
                m_ResponseEvent.WaitOne(m_ResponseTimeout);
                // Res is ANDed, so an earlier failure stays false. On success StringStatus is
                // replaced; on failure the messages are concatenated.
                Res &= m_Device.GetProtocol().AuroraAudioAudioStartOutputOBLE(Content, Codec, Rate, Channels, out Handle);
                if (!Res)
                    StringStatus += "Failed to Start Output OBLE";
                else
                    StringStatus = " Start Output OBLE OK";

                return Res;
            }
            /// <summary>
            /// Stops the OBLE output
            /// </summary>
            /// <returns></returns>
            public bool StopOBLEOutput()
            {
                byte Status = 0;
                m_Device.GetProtocol().AuroraConnectionLinksBLEStop(out Status);
                // Only status 1 counts as stopped.
                if (Status != 1)
                    return false;
                return true;
            }
            #endregion
        }
    }
}
