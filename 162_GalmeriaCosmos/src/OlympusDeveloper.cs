/*
 * Provides the developer-facing entry point for an Olympus device, plus the boot, Bluetooth and
 * audio-settings pieces it hands out. OlympusDeveloper is exported to MEF under the contract name
 * "Olympus" and receives an OlympusDevice through its importing constructor. It then builds one
 * boot helper, one Bluetooth helper, one product-support helper, one set of diagnostics, one
 * audio-configuration helper and one RF-test helper, all sharing that device. Boot access is
 * always returned; every other helper is returned only while the device reports OperationalMode,
 * and is null otherwise. The Bluetooth helper runs a background worker that polls the CSR text
 * stream every 200 ms and raises VmTxtMsgReceived, unless BcCmd mode is on, in which case the base
 * class's CheckEvents runs instead. Text commands are sent as CRLF-terminated ASCII lines through
 * VmSendTxtMsg. LunaAudioConfigurationData is a plain holder of audio routing and codec settings
 * with defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Public fields only, with no logic; the enum-typed fields without an initializer start at
    /// their enum's zero value.
    /// </summary>
    public class LunaAudioConfigurationData
    {
        public CACAMI2SConfig.EI2SConfig m_I2SConfig;
        public CACAMBCI2SOutConfig.EBCI2SOutConfig m_BCI2SOut;
        public CACAMBCI2SInConfig.EBCI2SInConfig m_BCI2SIn;
        public CACAMMicConfig.EMicConfig m_AuroraMicConfig;
        public CACAMTelecoilConfig.ETelecoilConfig m_AuroraTelecoilConfig;
        public CACAMOBLEOut.EOBLEOutputStatus m_bAuroraOBLEOut;
        public CACAMI2SOut.EI2SOutputStatus m_bAuroraI2SOut;
        public CACAMDDCOut.EDDCOutputStatus m_bAuroraDDCOut;
        public CACAMOBLERate.EOBLERate m_AuroraOBLERate;
        public string m_sName = "";
        public string m_ROUTEREQPAR = "";
        public CACAMOBLEContent.EOBLEContent m_AuroraOBLEContent = CACAMOBLEContent.EOBLEContent.BIDIRECTIONAL;
        public CACAMOBLECodec.EOBLECodec m_AuroraOBLECodec = CACAMOBLECodec.EOBLECodec.SBC;
        public CACAMOBLEChannels.EOBLEChannels m_AuroraOBLEChannels = CACAMOBLEChannels.EOBLEChannels.TWO;
        /// <summary>
        /// Allocated with 15 entries, all zero until a caller writes them.
        /// </summary>
        public uint[] m_iAuroraMixerGains = new uint[15];
        public CACAMSRateConvMode.ESRateConvMode m_SampleRateConversionMode = CACAMSRateConvMode.ESRateConvMode.ASYNC;
    }

    /// <summary>
    /// Olympus diagnostics tests.
    /// </summary>
    public class OlympusDiagnostics : IDeveloperDiagnostics
    {
        /// <summary>
        /// Tests are exposed in the order they were added in the constructor.
        /// </summary>
        protected List<IDiagnosticsTest> tests;

        /// <summary>
        /// Registers seven tests, all bound to the same device instance, starting with the short
        /// SPI echo and ending with the external flash verify.
        /// </summary>
        public OlympusDiagnostics(OlympusDevice device)
        {
            tests = new List<IDiagnosticsTest>();
            tests.Add(new OlympusAuroraSpiEcho(device));
            tests.Add(new OlympusAuroraLongSpiEcho(device));
            tests.Add(new OlympusAuroraI2CIdentify(device));
            tests.Add(new OlympusCpldI2CIdentify(device));
            tests.Add(new OlympusCpldProgramDone(device));
            tests.Add(new OlympusCsrEcho(device));
            tests.Add(new OlympusExternalFlashVerify(device));
        }

        /// <summary>
        /// Gets a list of Olympus specific tests.
        /// </summary>
        /// <value>List of OlympusTest implementations that can be executed.</value>
        public IList<IDiagnosticsTest> Tests
        {
            get
            {
                // Returns the live list rather than a copy, so any change a caller makes to it
                // changes the set of tests this object exposes.
                return tests;
            }
        }
    }

    /// <summary>
    /// Thin forwarder: each call fetches the device's protocol object at the moment of the call and
    /// passes its arguments and out values through unchanged.
    /// </summary>
    public class OlympusBoot : IDeveloperBoot
    {
        private OlympusDevice m_Device;

        public OlympusBoot(OlympusDevice device)
        {
            m_Device = device;
        }

        public bool BootReset(out byte Status)
        {
            return m_Device.GetOlympusProtocol().BootReset(out Status);
        }

        public bool BootRunImage(byte Mode, out byte Status)
        {
            return m_Device.GetOlympusProtocol().BootRunImage(Mode, out Status);
        }

        public bool BootVerifyImage(byte Mode, out byte Status)
        {
            return m_Device.GetOlympusProtocol().BootVerifyImage(Mode, out Status);
        }

        public bool BootRunAddress(uint Address, out byte Status)
        {
            return m_Device.GetOlympusProtocol().BootRunAddress(Address, out Status);
        }

        public bool BootVerifyAddress(uint Address, out byte Status)
        {
            return m_Device.GetOlympusProtocol().BootVerifyAddress(Address, out Status);
        }

        public bool BootReadBootFlags(out uint BootIndex, out uint[] Executables, out byte BackdoorEnabled, out byte Status)
        {
            return m_Device.GetOlympusProtocol().BootReadBootFlags(out BootIndex, out Executables, out BackdoorEnabled, out Status);
        }

        public bool BootWriteBootFlags(uint BootIndex, uint[] Executables, byte BackdoorEnabled, out byte Status)
        {
            return m_Device.GetOlympusProtocol().BootWriteBootFlags(BootIndex, Executables, BackdoorEnabled, out Status);
        }

        /// <summary>
        /// Maps the requested mode to the image byte passed to BootRunImage: BootloaderMode 0,
        /// DfuMode 1, OperationalMode 2. Success needs both a true transport result and a Status of
        /// 1. Any other mode returns false without contacting the device.
        /// </summary>
        public bool SetDeviceMode(EDeviceMode eMode)
        {
            if (eMode == EDeviceMode.BootloaderMode)
            {
                byte Status;
                bool boOK = BootRunImage((byte)0, out Status);
                return (Status == 1) && boOK;
            }
            else if (eMode == EDeviceMode.DfuMode)
            {
                byte Status;
                bool boOK = BootRunImage((byte)1, out Status);
                return (Status == 1) && boOK;
            }
            else if (eMode == EDeviceMode.OperationalMode)
            {
                byte Status;
                bool boOK = BootRunImage((byte)2, out Status);
                return (Status == 1) && boOK;
            }

            return false;
        }

        /// <summary>
        /// Auto power-off is not supported here; these virtual stubs report false and can be
        /// overridden in a subclass.
        /// </summary>
        public virtual bool AutoPowerOffSet(bool Enabled) { return false; }
        public virtual bool AutoPowerOffGet(out bool Enabled) { Enabled = false; return false; }
        public virtual bool AutoPowerOffSupported() { return false; }
    }

    /// <summary>
    /// MEF discovers this class as an ICosmosDeveloper under the contract name "Olympus".
    /// </summary>
    [System.ComponentModel.Composition.Export("Olympus", typeof(ICosmosDeveloper))]
    public class OlympusDeveloper : CosmosDeveloper
    {
        protected OlympusBoot m_Boot;
        private OlympusDevice m_Device;
        private OlympusProductSupport m_ProductSupport;
        private OlympusDeveloperBluetooth m_Bluetooth;
        private OlympusDiagnostics m_Diagnostics;
        private OlympusAudioConfiguration m_AudioConfiguration;
        private OlympusAuroraRFTest m_AuroraRFTest; 

		/// <summary>
		/// MEF calls this constructor and supplies the imported OlympusDevice; all helpers are
		/// built once here and reused for the object's lifetime.
		/// </summary>
		[System.ComponentModel.Composition.ImportingConstructor]
        public OlympusDeveloper([System.ComponentModel.Composition.Import] OlympusDevice device)
        {
            m_Device = device;
            m_Boot = new OlympusBoot(device);
            m_Bluetooth = new OlympusDeveloperBluetooth(device);
            m_ProductSupport = new OlympusProductSupport(device);
            m_Diagnostics = new OlympusDiagnostics(device);
            m_AudioConfiguration = new OlympusAudioConfiguration(device);
            m_AuroraRFTest = new  OlympusAuroraRFTest(device);
        }

        /// <summary>
        /// Returned in every device mode, so SetDeviceMode stays reachable while the device is in
        /// bootloader or DFU mode.
        /// </summary>
        public override IDeveloperBoot GetBoot
        {
            get { return m_Boot; }
        }

        public override IDeveloperBluetooth GetBluetooth
        {
            // Null outside OperationalMode, so callers must check before use. The same rule
            // applies to the product-support, diagnostics, audio-configuration and RF-test getters
            // below.
            get { return (m_Device.DeviceMode == EDeviceMode.OperationalMode) ? m_Bluetooth : null; }
        }

        public override IDeveloperProductSupport GetProductSupport
        {
            get { return (m_Device.DeviceMode == EDeviceMode.OperationalMode) ? m_ProductSupport : null; }
        }

        /// <summary>
        /// Gives direct protocol access with no device-mode check, unlike the helper getters.
        /// </summary>
        public OlympusProtocol GetOlympusProtocol
        {
            get { return m_Device.GetOlympusProtocol(); }
        }

        public override IDeveloperDiagnostics GetDiagnostics
        {
            get { return (m_Device.DeviceMode == EDeviceMode.OperationalMode) ? m_Diagnostics : null; }
        }

        public override IDeveloperAudioConfiguration GetAudioConfiguration
        {
            get { return m_Device.DeviceMode == EDeviceMode.OperationalMode ? m_AudioConfiguration : null; }
        }

        public override  IDeveloperAuroraRFTest GetAuroraRFTest
        {
            get { return m_Device.DeviceMode == EDeviceMode.OperationalMode ? m_AuroraRFTest : null; }
        }

    }
 

    /// <summary>Implements Bluetooth remote control on the module.</summary>
    internal class OlympusDeveloperBluetooth : BluetoothBcsp, IDeveloperBluetooth
    {
        /// <summary>
        /// Raised both for text read from the device and for each command this class sends, so
        /// subscribers see a single combined log.
        /// </summary>
        public event VmMessage VmTxtMsgReceived;

        /// <summary>
        /// Stream identifier 0, used for every text-stream and VM call this class makes.
        /// </summary>
        private const byte ID_CSR = 0x0;         // ID CSR
        /// <summary>
        /// Written by the caller's thread and read by the worker loop on each pass; when true, the
        /// loop stops reading text and calls CheckEvents instead.
        /// </summary>
        private bool BcCmdMode = false;
        /// <summary>
        /// Used for the outgoing bytes in VmSendTxtMsg after line endings are normalised.
        /// </summary>
        private static System.Text.Encoding encod = System.Text.Encoding.UTF8;
        private System.ComponentModel.BackgroundWorker backgroundWorkerTextStream;
        private OlympusDevice m_Device;

        public OlympusDeveloperBluetooth(OlympusDevice device)
        {
            m_Device = device;

            // Created once; it supports cancellation but not progress, and Close only requests a
            // stop.
            backgroundWorkerTextStream = new BackgroundWorker();

            backgroundWorkerTextStream.DoWork += backgroundWorkerTextStream_DoWork;
            backgroundWorkerTextStream.WorkerSupportsCancellation = true;
        }


        /// <summary>
        /// The flag is set before the BCSP link is opened, so the worker's next pass goes to event
        /// checking instead of a text read.
        /// </summary>
        public void EnableBcCmdMode()
        {
            BcCmdMode = true;
            m_Device.GetOlympusProtocol().CsrBcspOpen();
        }
        /// <summary>
        /// Reverses EnableBcCmdMode: the BCSP link is closed, and then the text stream is
        /// re-enabled with 1 so text polling can resume.
        /// </summary>
        public void DisableBcCmdMode()
        {
            BcCmdMode = false;
            m_Device.GetOlympusProtocol().CsrBcspClose();

            byte status;
            m_Device.GetOlympusProtocol().TextStreamEnable(ID_CSR, 1, out status);
            // Force current stream_flags to do a BCSP link up event
            bcspLinkUp = false;
        }

        /// <summary>
        /// RunWorkerAsync throws InvalidOperationException if the worker is already running. If the
        /// base class already reports the BCSP link as up, OnBcspLinkChanged is raised straight
        /// away for ID_CSR.
        /// </summary>
        public void Open()
        {
            backgroundWorkerTextStream.RunWorkerAsync();
            if (bcspLinkUp)
                OnBcspLinkChanged(ID_CSR);
        }

        /// <summary>
        /// Only requests cancellation; the loop exits after its current read and its 200 ms sleep,
        /// then disables the text stream.
        /// </summary>
        public void Close()
        {
            backgroundWorkerTextStream.CancelAsync();
        }


        /// <summary>
        /// The message is decoded as ASCII, and every run of CR and LF characters becomes one CRLF.
        /// For example, "A\n\nB\r" becomes "A\r\nB\r\n". The result is then UTF-8 encoded and
        /// written to stream ID_CSR until the device has accepted every byte.
        /// </summary>
        public void VmSendTxtMsg(byte stream, byte[] message)
        {
            string message1 = Encoding.ASCII.GetString(message);
            Regex rgx = new Regex("[\r\n]+");
            string commands = rgx.Replace(message1, "\r\n");
            byte[] data = encod.GetBytes(commands);
            int bytesToBeSend = data.Length;
            int bytesSend = 0;
            ushort bytesSent;
            byte status;

            // Sized to the whole message; each pass reuses it and fills only its first
            // bytesToBeSend bytes.
            byte[] dataChunk = new byte[bytesToBeSend];
            // Each pass copies the unsent tail to the start of dataChunk and advances by the count
            // the device reports as sent. For example, with 10 bytes where the device takes 6, the
            // next pass copies bytes 6 to 9 and sends 4.
            while (bytesSend < data.Length)
            {
                Array.Copy(data, bytesSend, dataChunk, 0, bytesToBeSend);
                // A false return means the USB transfer failed, and a status of 0 means the device
                // rejected the write; both stop the send with an IOException.
                if (!m_Device.GetOlympusProtocol().TextStreamWrite(ID_CSR, dataChunk, (ushort)bytesToBeSend, out bytesSent, out status))
                    throw new IOException("USB communication problem");
                if (status == 0)
                    throw new IOException("TextStreamWrite status FAILED");
                bytesSend += bytesSent;
                bytesToBeSend -= bytesSent;
            }
        }
        /// <summary>
        /// Runs on the BackgroundWorker thread. It subscribes to the base class's VM messages,
        /// enables the text stream, then polls until cancelled, sleeping 200 ms between passes.
        /// </summary>
        private void backgroundWorkerTextStream_DoWork(object sender, DoWorkEventArgs e)
        {
            const byte expectedStatus = 1;
            bool boOK;
            byte status;

            BackgroundWorker worker = sender as BackgroundWorker;

            // Unsubscribed at the end of the loop after cancellation, so each Open call adds one
            // subscription for the duration of that run.
            VmMsgReceived += LunaDeveloperBluetooth_VmMsgReceived;

            // Failures here are thrown outside the try block below, so they end the worker and
            // surface through BackgroundWorker's completion result rather than being swallowed.
            boOK = m_Device.GetOlympusProtocol().TextStreamEnable(ID_CSR, 1, out status);
            if (!boOK)
                throw new IOException("USB communication problem.");
            if (status != expectedStatus)
                throw new IOException("LunaProtocol status: " + status + " differs from expected status " + expectedStatus);

            // Any exception inside the loop, including a failed read or status, ends the worker
            // quietly with no error reported.
            try
            {
                while (!worker.CancellationPending)
                {
                    if (BcCmdMode)
                        CheckEvents();
                    else
                    {
                        byte[] data;
                        ushort bytesRead;
                        // Reads up to 48 bytes per pass; with the 200 ms sleep, text is drained in
                        // pieces of at most 48 bytes.
                        boOK = m_Device.GetOlympusProtocol().TextStreamRead(ID_CSR, 48, out data, out bytesRead, out status);
                        if (!boOK)
                            throw new IOException("USB communication problem.");
                        if (status != expectedStatus)
                            throw new IOException("LunaProtocol status: " + status + " differs from expected status " + expectedStatus);
                        // Empty reads raise nothing; non-empty data is passed on as returned,
                        // without trimming to bytesRead.
                        if (bytesRead > 0)
                            VmTxtMsgReceived?.Invoke(ID_CSR, data);
                    }
                    System.Threading.Thread.Sleep(200);
                }
                
                // Passing 0 turns the text stream off on the device before the worker exits.
                m_Device.GetOlympusProtocol().TextStreamEnable(ID_CSR, 0, out status);   //disable textstream
                VmMsgReceived -= LunaDeveloperBluetooth_VmMsgReceived;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Forwards each VM message from the base class as a text message, always tagged with
        /// ID_CSR.
        /// </summary>
        private void LunaDeveloperBluetooth_VmMsgReceived(byte stream, byte[] data)
        {

            VmTxtMsgReceived?.Invoke(ID_CSR, data);


        }

        //Commands
        public void ClearPairings()
        {
        	// Sends CLEAR, then raises VmTxtMsgReceived with the command bytes so subscribers see
        	// what was sent. The commands below follow the same send-then-echo pattern.
        	byte[] data = Encoding.ASCII.GetBytes("CLEAR\r\n");
            VmSendTxtMsg(ID_CSR, data);
            VmTxtMsgReceived?.Invoke(ID_CSR, data);
        }

        public void DutMode()
        {
        	byte[] data = Encoding.ASCII.GetBytes("DUT\r\n");
            VmSendTxtMsg(ID_CSR, data);
            VmTxtMsgReceived?.Invoke(ID_CSR, data);
        }

        public void Reset()
        {
            // Resets through the device rather than through a text command, so nothing is echoed
            // to VmTxtMsgReceived.
            m_Device.ResetBluecore();
        }

        public void BtOn()
        {
        	// Two commands go out in one write, RCON_ON followed by CONNECT, each ending in CRLF.
        	byte[] data = Encoding.ASCII.GetBytes("RCON_ON\r\nCONNECT\r\n");
            VmSendTxtMsg(ID_CSR, data);
            VmTxtMsgReceived?.Invoke(ID_CSR, data);
        }

        public void BtOff()
        {
            // Two commands in one write: RCON_OFF, then BT_OFF.
            byte[] data = Encoding.ASCII.GetBytes("RCON_OFF\r\nBT_OFF\r\n");
            VmSendTxtMsg(ID_CSR, data);
            VmTxtMsgReceived?.Invoke(ID_CSR, data);
        }

        public void Pairing()
        {
        	// Sends the single PAIRING command and echoes it.
        	byte[] data = Encoding.ASCII.GetBytes("PAIRING\r\n");
            VmSendTxtMsg(ID_CSR, data);
            VmTxtMsgReceived?.Invoke(ID_CSR, data);
        }

        /// <summary>
        /// This and the following overrides supply the BluetoothBcsp base class with its transport
        /// by forwarding each BCSP call to the device protocol unchanged.
        /// </summary>
        protected override bool CsrBcspGetLinkStatus(out byte status)
        {
            return m_Device.GetOlympusProtocol().CsrBcspGetLinkStatus(out status);
        }

        protected override bool CsrBcspBcCmd(ushort typeIn, ushort lengthIn, ushort seqnoIn, ushort varidIn, ushort statusIn, ushort[] payloadIn,
            out byte status, out ushort typeOut, out ushort lengthOut, out ushort seqnoOut, out ushort varidIOut, out ushort statusOut, out ushort[] payloadOut)
        {
            return m_Device.GetOlympusProtocol().CsrBcspBcCmd(typeIn, lengthIn, seqnoIn, varidIn, statusIn, payloadIn,
                out status, out typeOut, out lengthOut, out seqnoOut, out varidIOut, out statusOut, out payloadOut);
        }

        protected override bool CsrBcspHciCmd(ushort opcode, byte paramsLengthIn, byte[] paramsIn, ushort eventWait,
            out byte status, out byte eventCode, out byte paramsLengthOut, out byte[] paramsOut)
        {
            return m_Device.GetOlympusProtocol().CsrBcspHciCmd(opcode, paramsLengthIn, paramsIn, eventWait,
                out status, out eventCode, out paramsLengthOut, out paramsOut);
        }

        protected override bool CsrBcspHciGetEvent(ushort wait, out byte eventCode, out byte paramsLengthOut, out byte[] paramsOut)
        {
            return m_Device.GetOlympusProtocol().CsrBcspHciGetEvent(wait, out eventCode, out paramsLengthOut, out paramsOut);
        }

        protected override bool CsrBcspVmSendMsg(ushort length, ushort type, ushort[] data, out byte status)
        {
            return m_Device.GetOlympusProtocol().CsrBcspVmSendMsg(length, type, data, out status);
        }

        protected override bool CsrBcspVmGetMsg(ushort wait, out ushort length, out ushort type, out ushort[] data)
        {
            return m_Device.GetOlympusProtocol().CsrBcspVmGetMsg(wait, out length, out type, out data);
        }

        protected override bool CsrBcspHqGetCmd(ushort wait, out ushort type, out ushort length, out ushort seqno, out ushort varid, out ushort status, out ushort[] payload)
        {
            return m_Device.GetOlympusProtocol().CsrBcspHqGetCmd(wait, out type, out length, out seqno, out varid, out status, out payload);
        }


        /// <summary>
        /// Explicit interface members route IDeveloperBluetooth calls to the matching base-class
        /// members, so the interface and the base class share one implementation.
        /// </summary>
        bool IDeveloperBluetooth.BccmdSupport
        {
            get
            {
                return base.BccmdSupport;
            }
        }

        bool IDeveloperBluetooth.HciSupport
        {
            get
            {
                return base.HciSupport;
            }
        }

        bool IDeveloperBluetooth.VmSupport
        {
            get
            {
                return base.VmSupport;
            }
        }

        ushort[] IDeveloperBluetooth.BccmdGet(ushort varId, ushort length)
        {
            return base.BccmdGet(varId, length);
        }

        void IDeveloperBluetooth.BccmdSet(ushort varId, ushort[] payload)
        {
            base.BccmdSet(varId, payload);
        }

        void IDeveloperBluetooth.HciCmd(byte ogf, ushort ocf, byte[] parameters)
        {
            base.HciCmd(ogf, ocf, parameters);
        }

        /// <summary>
        /// Handlers added through the interface are stored on the base-class event, so they fire
        /// wherever the base class raises it; the next two events work the same way.
        /// </summary>
        event HciEvent IDeveloperBluetooth.HciEventReceived
        {
            add
            {
                base.HciEventReceived += value;
            }
            remove
            {
                base.HciEventReceived -= value;
            }
        }

        event HqCommand IDeveloperBluetooth.HqCmdReceived
        {
            add
            {
                base.HqCmdReceived += value;
            }
            remove
            {
                base.HqCmdReceived -= value;
            }
        }

        event LinkStatus IDeveloperBluetooth.LinkChanged
        {
            add
            {
                base.LinkChanged += value;
            }
            remove
            {
                base.LinkChanged -= value;
            }
        }

    }

}
