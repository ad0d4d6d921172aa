/*
 * Drives the device's Bluetooth chip through the Luna device protocol, both as a text console and
 * as the BCSP transport for the BluetoothBcsp base. Open starts a background worker that enables
 * the text stream and then loops every 200 ms. On each pass it either calls the base CheckEvents
 * (while BcCmdMode is set) or reads text and raises VmTxtMsgReceived. Close asks the worker to
 * stop. The protected Csr overrides pass each base-class request straight to the device protocol.
 */
using System;
using System.Linq;
using System.Text;

namespace Galmeria.Cosmos
{
    internal class LunaDeveloperBluetooth : BluetoothBcsp, IDeveloperBluetooth
    {
        /// <summary>
        /// Stream id used for every text stream call in this class; incoming VM messages are
        /// re-raised under it whatever stream they carry.
        /// </summary>
        private const byte ID_CSR = 0;
        /// <summary>
        /// Chooses the worker loop's branch: true hands each pass to CheckEvents, false polls the
        /// text stream.
        /// </summary>
        private bool BcCmdMode;

        private System.ComponentModel.BackgroundWorker backgroundWorkerTextStream;

        private LunaDevice m_Device;

        public LunaDeveloperBluetooth(LunaDevice device)
        {
            m_Device = device;

            backgroundWorkerTextStream = new System.ComponentModel.BackgroundWorker();
            backgroundWorkerTextStream.DoWork += new System.ComponentModel.DoWorkEventHandler(backgroundWorkerTextStream_DoWork);
            backgroundWorkerTextStream.WorkerSupportsCancellation = true;
        }

        /// <summary>
        /// Sets the flag first, so from the worker's next pass on it calls CheckEvents instead of
        /// reading text, then opens the BCSP link on the device.
        /// </summary>
        public void EnableBcCmdMode()
        {
            BcCmdMode = true;
            m_Device.GetProtocol().CsrBcspOpen();
        }

        /// <summary>
        /// The worker goes back to text reads, the BCSP link is closed, the text stream is enabled
        /// again with its status ignored, and bcspLinkUp is cleared.
        /// </summary>
        public void DisableBcCmdMode()
        {
            BcCmdMode = false;
            m_Device.GetProtocol().CsrBcspClose();
            byte status;
            m_Device.GetProtocol().TextStreamEnable(ID_CSR, 1, out status);
            bcspLinkUp = false;
        }

        /// <summary>
        /// RunWorkerAsync throws InvalidOperationException if an earlier loop is still running,
        /// since Close only requests cancellation. If the base already marks the link up,
        /// OnBcspLinkChanged is called again with ID_CSR.
        /// </summary>
        public void Open()
        {
            backgroundWorkerTextStream.RunWorkerAsync();
            if (bcspLinkUp)
            {
                OnBcspLinkChanged(ID_CSR);
            }
        }

        /// <summary>
        /// The worker notices the request at its next loop check, up to about 200 ms later, then
        /// disables the text stream and unsubscribes.
        /// </summary>
        public void Close()
        {
            backgroundWorkerTextStream.CancelAsync();
        }

        /// <summary>
        /// Sends the text in as many writes as the device needs; the stream argument is not used
        /// and an empty message sends nothing.
        /// </summary>
        public void VmSendTxtMsg(byte stream, byte[] message)
        {
            // Encoding.ASCII turns any byte above 0x7F into '?', so the UTF-8 bytes sent later are
            // plain ASCII.
            string messageStr = System.Text.Encoding.ASCII.GetString(message);
            // Collapses each run of CR and LF characters into one CRLF, e.g. A, LF, LF, B becomes
            // A, CRLF, B.
            System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex(@"[\r\n]+");
            string processed_messageStr = rgx.Replace(messageStr, "\r\n");
            
            var encod = Encoding.UTF8;
            ushort txBytes;
            byte status;

            byte[] chartosend = encod.GetBytes(processed_messageStr);
            int remainingLength = chartosend.Length;
            int numbytessent = 0;
            byte[] messageBytes = new byte[remainingLength];

            while (numbytessent < chartosend.Length)
            {
                // Moves the unsent tail to the buffer start. Example: 10 bytes, first write takes
                // 6, so numbytessent is 6 and remainingLength 4; the next pass copies bytes 6 to 9
                // to indexes 0 to 3 and asks for 4.
                Array.Copy(chartosend, numbytessent, messageBytes, 0, remainingLength);

                // A false return means the transfer failed, status 0 means the device refused the
                // write; txBytes says how many bytes were taken.
                if (!m_Device.GetProtocol().TextStreamWrite(ID_CSR, messageBytes, (ushort)remainingLength, out txBytes, out status))
                {
                    throw new System.IO.IOException("USB communication problem");
                }

                if (status == 0)
                {
                    throw new System.IO.IOException("TextStreamWrite status FAILED");
                }
                numbytessent = numbytessent + txBytes;
                remainingLength = remainingLength - txBytes;
            }
        }

        /// <summary>
        /// Subscribes to the base VM message event for the life of the loop, then enables the text
        /// stream and requires status 1; failures there throw before the try block.
        /// </summary>
        private void backgroundWorkerTextStream_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            byte status;

            System.ComponentModel.BackgroundWorker worker = sender as System.ComponentModel.BackgroundWorker;
            VmMsgReceived += new VmMessage(LunaDeveloperBluetooth_VmMsgReceived);

            if (!m_Device.GetProtocol().TextStreamEnable(ID_CSR, 1, out status))
            {
                throw new System.IO.IOException("USB communication problem.");
            }
            byte expected = 1;
            if (status != expected)
            {
                throw new System.IO.IOException("LunaProtocol status: " + status + " differs from expected status " + expected);
            }

            // Any exception in this block, such as a bad read status, is caught and ends the
            // worker without the disable and unsubscribe steps.
            try
            {
                while (!worker.CancellationPending)
                {
                    if (BcCmdMode)
                    {
                        CheckEvents();
                    }
                    else
                    {
                        byte[] data;
                        ushort bytesRead;

                        // Reads up to 48 bytes; a status other than 1 throws into the catch below
                        // and ends the loop.
                        m_Device.GetProtocol().TextStreamRead(ID_CSR, 48, out data, out bytesRead, out status);

                        expected = 1;
                        if (status != expected)
                        {
                            throw new System.IO.IOException("LunaProtocol status: " + status + " differs from expected status " + expected);
                        }

                        // Only non-empty reads reach subscribers; the handler is copied first so
                        // an unsubscribe on another thread cannot leave it null between check and
                        // call.
                        if (bytesRead > 0)
                        {
                            VmMessage handler = VmTxtMsgReceived;
                            if (handler != null)
                            {
                                handler(ID_CSR, data);
                            }
                        }
                    }
                    System.Threading.Thread.Sleep(200);
                }
                // Reached only on a normal cancel; a new delegate for the same method and target
                // removes the one added above.
                m_Device.GetProtocol().TextStreamEnable(ID_CSR, 0, out status);
                VmMsgReceived -= new VmMessage(LunaDeveloperBluetooth_VmMsgReceived);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Forwards VM messages from the base to VmTxtMsgReceived, always under ID_CSR.
        /// </summary>
        private void LunaDeveloperBluetooth_VmMsgReceived(byte stream, byte[] data)
        {
            VmMessage handler = VmTxtMsgReceived;
            if (handler != null)
            {
                handler(ID_CSR, data);
            }
        }

        /// <summary>
        /// After sending, raises VmTxtMsgReceived with the same bytes so listeners see the outgoing
        /// command; DutMode, BtOn, BtOff and Pairing follow the same pattern.
        /// </summary>
        public void ClearPairings()
        {
            byte[] message = System.Text.Encoding.ASCII.GetBytes("CLEAR\r\n");
            VmSendTxtMsg(ID_CSR, message);
            VmTxtMsgReceived?.Invoke(ID_CSR, message);
        }

        public void DutMode()
        {
            byte[] message = System.Text.Encoding.ASCII.GetBytes("DUT\r\n");
            VmSendTxtMsg(ID_CSR, message);
            VmTxtMsgReceived?.Invoke(ID_CSR, message);
        }

        /// <summary>
        /// Calls ServiceBluecoreReset with 1, waits 10 ms, then with 0; if the first call fails it
        /// throws and the second is never made.
        /// </summary>
        public void Reset()
        {
            if (!m_Device.GetProtocol().ServiceBluecoreReset(1))
            {
                throw new System.IO.IOException("USB communication problem.");
            }
            // 10 ms sleep
            System.Threading.Thread.Sleep(10);
            if (!m_Device.GetProtocol().ServiceBluecoreReset(0))
            {
                throw new System.IO.IOException("USB communication problem.");
            }
        }

        public void BtOn()
        {
            byte[] message = System.Text.Encoding.ASCII.GetBytes("RCON_ON\r\nCONNECT\r\n");
            VmSendTxtMsg(ID_CSR, message);
            VmTxtMsgReceived?.Invoke(ID_CSR, message);
        }

        public void BtOff()
        {
            byte[] message = System.Text.Encoding.ASCII.GetBytes("RCON_OFF\r\nBT_OFF\r\n");
            VmSendTxtMsg(ID_CSR, message);
            VmTxtMsgReceived?.Invoke(ID_CSR, message);
        }

        public void Pairing()
        {
            byte[] message = System.Text.Encoding.ASCII.GetBytes("PAIRING\r\n");
            VmSendTxtMsg(ID_CSR, message);
            VmTxtMsgReceived?.Invoke(ID_CSR, message);
        }

        /// <summary>
        /// This and the following overrides forward their arguments and out values unchanged to the
        /// device protocol and return its success flag.
        /// </summary>
        protected override bool CsrBcspGetLinkStatus(out byte status)
        {
            return m_Device.GetProtocol().CsrBcspGetLinkStatus(out status);
        }

        protected override bool CsrBcspBcCmd(ushort typeIn, ushort lengthIn, ushort seqnoIn, ushort varidIn, ushort statusIn, ushort[] payloadIn, out byte status, out ushort typeOut, out ushort lengthOut, out ushort seqnoOut, out ushort varidIOut, out ushort statusOut, out ushort[] payloadOut)
        {
            return m_Device.GetProtocol().CsrBcspBcCmd(typeIn, lengthIn, seqnoIn, varidIn, statusIn, payloadIn, out status, out typeOut, out lengthOut, out seqnoOut, out varidIOut, out statusOut, out payloadOut);
        }
        
        protected override bool CsrBcspHciCmd(ushort opcode, byte paramsLengthIn, byte[] paramsIn, ushort eventWait, out byte status, out byte eventCode, out byte paramsLengthOut, out byte[] paramsOut)
        {
            return m_Device.GetProtocol().CsrBcspHciCmd(opcode, paramsLengthIn, paramsIn, eventWait, out status, out eventCode, out paramsLengthOut, out paramsOut);
        }

        protected override bool CsrBcspHciGetEvent(ushort wait, out byte eventCode, out byte paramsLengthOut, out byte[] paramsOut)
        {
            return m_Device.GetProtocol().CsrBcspHciGetEvent(wait, out eventCode, out paramsLengthOut, out paramsOut);
        }

        protected override bool CsrBcspVmSendMsg(ushort length, ushort type, ushort[] data, out byte status)
        {
            return m_Device.GetProtocol().CsrBcspVmSendMsg(length, type, data, out status);
        }

        protected override bool CsrBcspVmGetMsg(ushort wait, out ushort length, out ushort type, out ushort[] data)
        {
            return m_Device.GetProtocol().CsrBcspVmGetMsg(wait, out length, out type, out data);
        }

        protected override bool CsrBcspHqGetCmd(ushort wait, out ushort type, out ushort length, out ushort seqno, out ushort varid, out ushort status, out ushort[] payload)
        {
            return m_Device.GetProtocol().CsrBcspHqGetCmd(wait, out type, out length, out seqno, out varid, out status, out payload);
        }


        #region IDeveloperBluetooth Members

        bool IDeveloperBluetooth.BccmdSupport
        {
            get { return this.BccmdSupport; }
        }

        bool IDeveloperBluetooth.HciSupport
        {
            get { return this.HciSupport; }
        }

        bool IDeveloperBluetooth.VmSupport
        {
            get { return this.VmSupport; }
        }

        ushort[] IDeveloperBluetooth.BccmdGet(ushort varId, ushort length)
        {
            return this.BccmdGet(varId, length);
        }

        void IDeveloperBluetooth.BccmdSet(ushort varId, ushort[] payload)
        {
            this.BccmdSet(varId, payload);
        }

        void IDeveloperBluetooth.HciCmd(byte ogf, ushort ocf, byte[] parameters)
        {
            this.HciCmd(ogf, ocf, parameters);
        }

        event HciEvent IDeveloperBluetooth.HciEventReceived
        {
            add
            {
                HciEventReceived += value;
            }
            remove
            {
                HciEventReceived -= value;
            }
        }

        event HqCommand IDeveloperBluetooth.HqCmdReceived
        {
            add
            {
                HqCmdReceived += value;
            }
            remove
            {
                HqCmdReceived -= value;
            }
        }

        event LinkStatus IDeveloperBluetooth.LinkChanged
        {
            add
            {
                LinkChanged += value;
            }
            remove
            {
                LinkChanged -= value;
            }
        }

        /// <summary>
        /// Raised for incoming text data, for VM messages from the base, and with each command sent
        /// by ClearPairings, DutMode, BtOn, BtOff and Pairing.
        /// </summary>
        public event VmMessage VmTxtMsgReceived;

        #endregion
    }
}
