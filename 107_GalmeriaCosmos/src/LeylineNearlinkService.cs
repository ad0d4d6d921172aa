/*
 * Implements the INearlink service contract on a LeylineProtocol, covering plain and raw sends, a
 * blocking send-and-receive, and a receive path with start, stop and polling calls. It also owns a
 * LeylineLego2 wrapper on the same protocol, handed out through GetLego2. Packets are flattened
 * into protocol arguments using the same five-byte vendor-and-big-endian address layout as
 * LeylineNearlinkFitting. Received frames are rebuilt into NearlinkPacket objects, with signal
 * strength computed as carrier minus noise divided by 24. In the methods that return a frame, a
 * device status of 0x01 means a frame arrived, and any other outcome is reported as RADIO_TIMEOUT.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel.Composition;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Exported under the "Leyline" contract name as an INearlink; the importing constructor
    /// receives both the protocol and the LeylineDevice.
    /// </summary>
    [Export("Leyline", typeof(INearlink))]
    public class LeylineNearlinkService : INearlink
    {
        private LeylineProtocol m_DeviceProtocol;
        private LeylineDevice m_Device;
        private LeylineLego2 m_FittingLego2;

        public INearlinkLego2 GetLego2()
        {
            return m_FittingLego2;
        }

        [ImportingConstructor]
        public LeylineNearlinkService([Import] LeylineProtocol protocol, [Import] LeylineDevice device)
        {
            m_DeviceProtocol = protocol;
            m_Device = device;
            // Created once here on the same protocol, so GetLego2 always returns this one
            // instance.
            m_FittingLego2 = new LeylineLego2(protocol);
        }

        public bool RxSupported
        {
            get { return true; }
        }

        public bool TxSupported
        {
            get { return true; }
        }

        public bool SetPreambleLength(byte numberOfBits)
        {
            return m_DeviceProtocol.NearlinkSetPreambleLength(numberOfBits);
        }

        private static byte[] FromNLAddress(NLAddress address)
        {
            byte[] data = new byte[5];
            data[0] = address.Vendor;
            byte[] addressbytes = BitConverter.GetBytes(address.Address);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(addressbytes);
            }
            Array.Copy(addressbytes, 0, data, 1, 4);
            return data;
        }

        /// <summary>
        /// Reads Vendor first because, on little-endian hosts, the caller's array is then reversed
        /// in place and the vendor byte moves to the last index.
        /// </summary>
        private static NLAddress ToNLAddress(byte[] address)
        {
            NLAddress nlAddress = new NLAddress();
            nlAddress.Vendor = address[0];
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(address);
                nlAddress.Address = BitConverter.ToUInt32(address, 0);
            }
            else
            {
                nlAddress.Address = BitConverter.ToUInt32(address, 1);
            }
            return nlAddress;
        }

        public bool SendRaw(byte[] Payload, out NearlinkStatus status)
        {
            // Payloads up to 256 bytes pass this check; longer ones throw before anything is sent.
            if (Payload.Length > 256)
            {
                throw new ArgumentOutOfRangeException("NL message length must not exceed 256");
            }
            byte unknownParam;
            // The output byte is ignored and status is always RADIO_NO_ERROR, so the return value
            // is the only success signal.
            bool returnValue = m_DeviceProtocol.NearlinkServiceSendRaw((byte)Payload.Length, Payload, out unknownParam);
            status = NearlinkStatus.RADIO_NO_ERROR;
            return returnValue;
        }

        public bool Send(NearlinkTx txMessage, out NearlinkStatus status)
        {
            byte unknownParam;
            bool returnValue = m_DeviceProtocol.NearlinkServiceSend(
                (byte)txMessage.Packet.Crc,
                (byte)txMessage.Packet.Protocol,
                (byte)(txMessage.Packet.ExpectAcknowledge ? 1 : 0),
                FromNLAddress(txMessage.Packet.SrcAddress),
                FromNLAddress(txMessage.Packet.DestAddress),
                (byte)txMessage.Packet.Payload.Length,
                txMessage.Packet.Payload,
                out unknownParam);
            // As in SendRaw, the output byte is discarded and status is fixed; only the boolean
            // reports the outcome.
            status = NearlinkStatus.RADIO_NO_ERROR;
            return returnValue;
        }

        public bool SendReceive(
            NearlinkTx txMessage, out NearlinkRx rxMessage, out NearlinkStatus status)
        {
            byte responseLength;
            uint carrierLevel;
            uint noiseLevel;
            byte[] message;
            byte returnState;

            bool returnValue = m_DeviceProtocol.NearlinkServiceSendReceive(
                (byte)txMessage.Packet.Crc,
                (byte)txMessage.Packet.Protocol,
                (byte)(txMessage.Packet.ExpectAcknowledge ? 1 : 0),
                FromNLAddress(txMessage.Packet.SrcAddress),
                FromNLAddress(txMessage.Packet.DestAddress),
                (byte)txMessage.Packet.Payload.Length,
                txMessage.Packet.Payload,
                (ushort)txMessage.Timeout,
                out responseLength,
                out message,
                out carrierLevel,
                out noiseLevel,
                out returnState);

            // Here 0x01 marks a received reply; a failed call and any other code both give
            // RADIO_TIMEOUT with an empty NearlinkRx.
            if (returnValue && returnState == 0x01)
            {
                byte[] payload = new byte[responseLength];
                Array.Copy(message, payload, responseLength);
                // The reply packet's header is not decoded from the device. It reuses the sent
                // packet's CRC and protocol, swaps the sent source and destination addresses, and
                // sets expect-acknowledge to false.
                NearlinkPacket nlPacket = new NearlinkPacket(
                    txMessage.Packet.Crc,
                    txMessage.Packet.Protocol,
                    false,
                    txMessage.Packet.DestAddress,
                    txMessage.Packet.SrcAddress,
                    payload);
                // carrierLevel is cast to double first, so the subtraction runs in floating point
                // and stays signed; carrier 300 and noise 60 give 10.0.
                double RSSI = ((double)carrierLevel - noiseLevel) / 24.0;
                rxMessage = new NearlinkRx(nlPacket, RSSI);
                status = NearlinkStatus.RADIO_NO_ERROR;
            }
            else
            {
                rxMessage = new NearlinkRx(null, 0.0);
                status = NearlinkStatus.RADIO_TIMEOUT;
            }
            return returnValue;
        }

        public bool ReceiveStart()
        {
            byte status;
            // True only when the call succeeds and the device answers 0x01; ReceiveStop follows
            // the same rule.
            return m_DeviceProtocol.NearlinkServiceReceiveStart(out status) && status == 0x01;
        }

        public bool ReceiveStop()
        {
            byte status;
            return m_DeviceProtocol.NearlinkServiceReceiveStop(out status) && status == 0x01;
        }

        public bool GetNextReceived(out NearlinkRx rxMessage, out NearlinkStatus status)
        {
            // Polls with a zero timeout and a zeroed five-byte self address; Receive passes the
            // same address but lets the caller choose the timeout.
            ushort timeout = 0x0000;
            byte[] selfAddress = new byte[5];

            byte crc;
            byte proto;
            byte expectAck;
            byte[] src;
            byte[] dest;
            byte msgLen;
            byte[] msg;
            uint carrierLevel;
            uint noiseLevel;
            byte response;
            bool returnValue = m_DeviceProtocol.NearlinkServiceReceive(
                selfAddress,
                timeout,
                out crc,
                out proto,
                out expectAck,
                out src,
                out dest,
                out msgLen,
                out msg,
                out carrierLevel,
                out noiseLevel,
                out response);
            // Unlike SendReceive, the packet fields here come from the received frame itself.
            if (returnValue && response == 0x01)
            {
                byte[] payload = new byte[msgLen];
                Array.Copy(msg, payload, msgLen);
                NearlinkPacket nlPacket = new NearlinkPacket(
                    (NearlinkCrc)Enum.ToObject(typeof(NearlinkCrc), crc),
                    (NearlinkProtocol)Enum.ToObject(typeof(NearlinkProtocol), proto),
                    expectAck != 0,
                    ToNLAddress(src),
                    ToNLAddress(dest),
                    payload);
                double RSSI = ((double)carrierLevel - noiseLevel) / 24.0;
                rxMessage = new NearlinkRx(nlPacket, RSSI);
                status = NearlinkStatus.RADIO_NO_ERROR;
            }
            else
            {
                rxMessage = new NearlinkRx(null, 0.0);
                status = NearlinkStatus.RADIO_TIMEOUT;
            }
            return returnValue;
        }

        public bool Receive(ushort TimeOut, out ExtNearlinkRx ExtRXMessage, out NearlinkStatus status)
        {
            byte messageLength;
            uint carrierLevel;
            uint noiseLevel;
            byte[] message;
            byte returnStatus;
            byte crc;
            byte protocol;
            byte expectAcknowledge;
            byte[] srcAddress;
            byte[] destAddress;
            byte[] selfAddress = new byte[5] { 0, 0, 0, 0, 0 };
            bool returnValue = m_DeviceProtocol.NearlinkServiceReceive(
                selfAddress,
                TimeOut,
                out crc,
                out protocol,
                out expectAcknowledge,
                out srcAddress,
                out destAddress,
                out messageLength,
                out message,
                out carrierLevel,
                out noiseLevel,
                out returnStatus);
            // Carrier and noise levels are copied before the status is checked, so they are filled
            // even when no frame is returned.
            ExtRXMessage = new ExtNearlinkRx();
            ExtRXMessage.CarrierLevel = carrierLevel;
            ExtRXMessage.NoiseLevel = noiseLevel;

            if (returnValue && returnStatus == 0x01)
            {
                byte[] payload = new byte[messageLength];
                Array.Copy(message, payload, messageLength);
                NearlinkPacket nlPacket = new NearlinkPacket(
                    (NearlinkCrc)Enum.ToObject(typeof(NearlinkCrc), crc),
                    (NearlinkProtocol)Enum.ToObject(typeof(NearlinkProtocol), protocol),
                    expectAcknowledge != 0,
                    ToNLAddress(srcAddress),
                    ToNLAddress(destAddress),
                    payload);
                double RSSI = ((double)carrierLevel - noiseLevel) / 24.0;
                ExtRXMessage.RxMessage = new NearlinkRx(nlPacket, RSSI);
                status = NearlinkStatus.RADIO_NO_ERROR;
            }
            else
            {
                // Unlike GetNextReceived, a missing frame leaves RxMessage null rather than a
                // NearlinkRx with a null packet.
                ExtRXMessage.RxMessage = null;
                status = NearlinkStatus.RADIO_TIMEOUT;
            }
            return returnValue;
        }
    }
}
