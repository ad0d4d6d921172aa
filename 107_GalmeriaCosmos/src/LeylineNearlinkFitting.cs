/*
 * Implements the IFittingNearlink contract on top of a LeylineProtocol. It converts between the
 * NLAddress and NearlinkPacket objects that callers use and the flat byte arguments of the
 * protocol. Addresses travel as five bytes: a vendor byte followed by the 32-bit address in
 * big-endian order, written by FromNLAddress and read back by ToNLAddress. SendReceiveAsync queues
 * a message under a caller-chosen id, and SendReceiveComplete later collects the reply for the
 * same id, rebuilding the packet and deriving a signal strength from carrier and noise levels.
 * Device status bytes that are not recognised throw InvalidOperationException rather than being
 * mapped to a default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel.Composition;

namespace Galmeria.Cosmos
{
    public class LeylineNearlinkFitting : IFittingNearlink
    {
        protected LeylineProtocol m_DeviceProtocol;

        /// <summary>
        /// Passed to the protocol with every SendReceiveAsync; defaults to 3 and can be changed
        /// through NumberOfRetries.
        /// </summary>
        protected byte numberOfRetries = 3;
        public byte NumberOfRetries
        {
            set { numberOfRetries = value; }
            get { return numberOfRetries; }
        }

        public LeylineNearlinkFitting(LeylineProtocol protocol)
        {
            m_DeviceProtocol = protocol;
        }

        public int QueueSize
        {
            get
            {
                // Returns 0 when the protocol call fails, so an empty queue and a failed query
                // look the same.
                byte size;
                if (m_DeviceProtocol.NearlinkGetQueueSize(out size))
                {
                    return size;
                }
                return 0;
            }
        }

        /// <summary>
        /// Example: Vendor 0x12 and Address 0x01020304 give {0x12, 0x01, 0x02, 0x03, 0x04}. On
        /// little-endian hosts GetBytes yields 04 03 02 01, and the reversal puts the most
        /// significant byte first.
        /// </summary>
        protected static byte[] FromNLAddress(NLAddress address)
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
        /// Expects the five-byte layout written by FromNLAddress. Vendor is read first because on
        /// little-endian hosts the array is then reversed in place, which moves the vendor byte to
        /// the end and leaves the caller's array reversed.
        /// </summary>
        protected static NLAddress ToNLAddress(byte[] address)
        {
            NLAddress nlAddress = new NLAddress();
            nlAddress.Vendor = address[0];
            if (BitConverter.IsLittleEndian)
            {
                // After reversal {0x12, 01, 02, 03, 04} becomes {04, 03, 02, 01, 0x12}, and a
                // little-endian read of the first four bytes yields 0x01020304.
                Array.Reverse(address);
                nlAddress.Address = BitConverter.ToUInt32(address, 0);
            }
            else
            {
                // Big-endian hosts read the address bytes in place, starting after the vendor
                // byte.
                nlAddress.Address = BitConverter.ToUInt32(address, 1);
            }
            return nlAddress;
        }

        public virtual bool SendReceiveAsync(byte id, NearlinkTx txMessage, byte responses, out SendReceiveAsyncStatus Status)
        {
            byte status;
            // Payload length is cast to byte and TxDelay, Timeout and the retry count to ushort,
            // so larger values wrap in the default unchecked context rather than raise.
            bool returnValue = m_DeviceProtocol.NearlinkSendReceiveAsync(
                id,
                (byte)txMessage.Packet.Crc,
                (byte)txMessage.Packet.Protocol,
                (byte)(txMessage.Packet.ExpectAcknowledge ? 1 : 0),
                (ushort)txMessage.TxDelay,
                FromNLAddress(txMessage.Packet.SrcAddress),
                FromNLAddress(txMessage.Packet.DestAddress),
                (byte)txMessage.Packet.Payload.Length,
                txMessage.Packet.Payload,
                (ushort)txMessage.Timeout,
                (ushort)numberOfRetries,
                responses,
                out status);
            // When the call itself fails, Status is set to Success and only the false return
            // signals the failure; a successful call with an unknown status byte throws.
            if (returnValue)
            {
                switch (status)
                {
                    case 0x00:
                        Status = SendReceiveAsyncStatus.Success;
                        break;
                    case 0x01:
                        Status = SendReceiveAsyncStatus.QueueFull;
                        break;
                    case 0x02:
                        Status = SendReceiveAsyncStatus.AsyncInProgress;
                        break;
                    default:
                        throw new InvalidOperationException("Unknown status code");
                }
            }
            else
            {
                Status = SendReceiveAsyncStatus.Success;
            }
            return returnValue;
        }

        /// <summary>
        /// Collects the result of an earlier SendReceiveAsync issued with the same id.
        /// </summary>
        public virtual bool SendReceiveComplete(byte id, out NearlinkRx rxMessage, out NearlinkStatus status)
        {
            byte crc;
            byte proto;
            byte expectAcknowledge;
            byte[] srcAddress;
            byte[] destAddress;
            byte messageLength;
            byte[] message;
            uint carrierLevel;
            uint noiseLevel;
            byte completeStatus;

            bool returnValue = m_DeviceProtocol.NearlinkSendReceiveComplete(
                id,
                out crc,
                out proto,
                out expectAcknowledge,
                out srcAddress,
                out destAddress,
                out messageLength,
                out message,
                out carrierLevel,
                out noiseLevel,
                out completeStatus);

            // Preset so that a failed protocol call leaves status at RADIO_NO_ERROR and returns a
            // NearlinkRx with no packet; only the return value shows that failure.
            status = NearlinkStatus.RADIO_NO_ERROR;

            if (returnValue && completeStatus == 0x00)
            {
                // Only the first messageLength bytes of the returned buffer form the payload.
                byte[] payload = new byte[messageLength];
                Array.Copy(message, payload, messageLength);
                NearlinkPacket nlPacket = new NearlinkPacket(
                    (NearlinkCrc)Enum.ToObject(typeof(NearlinkCrc), crc),
                    (NearlinkProtocol)Enum.ToObject(typeof(NearlinkProtocol), proto),
                    expectAcknowledge != 0,
                    ToNLAddress(srcAddress),
                    ToNLAddress(destAddress),
                    payload);
                // Casting to double before subtracting keeps the result signed. Carrier 480 and
                // noise 240 give 10.0, while carrier 100 and noise 200 give about -4.17 instead of
                // an unsigned wrap.
                double RSSI = ((double)carrierLevel - (double)noiseLevel) / 24.0;
                rxMessage = new NearlinkRx(nlPacket, RSSI);
                status = NearlinkStatus.RADIO_NO_ERROR;
            }
            else
            {
                rxMessage = new NearlinkRx(null, 0.0);
                if (returnValue)
                {
                    // Reached only when the call succeeded with a nonzero completion code; codes
                    // above 0x05 throw.
                    switch (completeStatus)
                    {
                        case 0x00:
                            status = NearlinkStatus.RADIO_NO_ERROR;
                            break;
                        case 0x01:
                            status = NearlinkStatus.RADIO_UNEXPECTED_PREAMBLE;
                            break;
                        case 0x02:
                            status = NearlinkStatus.RADIO_SYNCH_COLLISION;
                            break;
                        case 0x03:
                            status = NearlinkStatus.RADIO_TIMEOUT;
                            break;
                        case 0x04:
                            status = NearlinkStatus.RADIO_INCORRECT_ACKNOWLEDGE;
                            break;
                        case 0x05:
                            status = NearlinkStatus.RADIO_CRC_ERROR;
                            break;
                        default:
                            throw new InvalidOperationException("Unknown status code");
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// The body is empty, so calling it has no effect.
        /// </summary>
        public virtual void Flush()
        {
        }

        public bool SetPreambleLength(byte numberOfBits)
        {
            return m_DeviceProtocol.NearlinkSetPreambleLength(numberOfBits);
        }

        public bool ConnectHI(Side side, NLAddress address, out ConnectHIStatus Status)
        {
            // Same vendor-plus-big-endian-address layout as FromNLAddress, built here with LINQ
            // Reverse.
            byte[] addressAndVendorId = new byte[5];
            addressAndVendorId[0] = address.Vendor;
            if (BitConverter.IsLittleEndian)
            {
                BitConverter.GetBytes(address.Address).Reverse().ToArray().CopyTo(addressAndVendorId, 1);
            }
            else
            {
                BitConverter.GetBytes(address.Address).CopyTo(addressAndVendorId, 1);
            }
            byte status;
            bool returnValue = m_DeviceProtocol.NearlinkConnectHI((byte)side, addressAndVendorId, out status);
            // The status byte is decoded even when the call returned false, so an unknown byte
            // throws either way; the boolean result is returned separately from the decoded
            // Status.
            switch (status)
            {
                case 0x00:
                    Status = ConnectHIStatus.Success;
                    break;
                case 0x01:
                    Status = ConnectHIStatus.Fail;
                    break;
                default:
                    throw new InvalidOperationException("Unknown status code");
            }
            return returnValue;
        }

        public bool DisconnectHI(Side side, out DisconnectHIStatus Status)
        {
            byte status;
            bool returnValue = m_DeviceProtocol.NearlinkDisconnectHI((byte)side, out status);
            // Same decoding as ConnectHI: 0x00 success, 0x01 not connected, anything else throws.
            switch (status)
            {
                case 0x00:
                    Status = DisconnectHIStatus.Success;
                    break;
                case 0x01:
                    Status = DisconnectHIStatus.NotConnected;
                    break;
                default:
                    throw new InvalidOperationException("Unknown status code");
            }
            return returnValue;
        }

        public bool ReadLinkQuality(Side side, out NearLinkLinkStatus NLCS)
        {
            // Allocated before the call, so callers always receive an object, left at its defaults
            // when false is returned; only 0x01 counts as connected.
            NLCS = new NearLinkLinkStatus();
            byte connected;
            byte quality;
            if (!m_DeviceProtocol.NearlinkGetLinkStatus((byte)side, out connected, out quality))
            {
                return false;
            }
            NLCS.connected = (connected == 0x01);
            NLCS.linkQuality = quality;
            return true;
        }

        public bool GetConnectedHIAddresses(out NLAddress[] ConnectedHIAddresses)
        {
            // Slot 0 holds the left address and slot 1 the right; a side whose five bytes are all
            // zero keeps the array's default value.
            ConnectedHIAddresses = new NLAddress[2];
            byte[] left;
            byte[] right;
            if (!m_DeviceProtocol.ApplicationGetConnectedHIAddresses(out left, out right))
            {
                return false;
            }
            if (!Array.TrueForAll(left, b => b == 0))
            {
                // Bytes 1 to 4 are assembled big-endian: {0x12, 0x01, 0x02, 0x03, 0x04} gives
                // vendor 0x12 and address 0x01020304.
                ConnectedHIAddresses[0] = new NLAddress(left[0], (UInt32) ((left[1] << 24) | (left[2] << 16) | (left[3] << 8) | left[4]));
            }
            if (!Array.TrueForAll(right, b => b == 0))
            {
                ConnectedHIAddresses[1] = new NLAddress(right[0], (UInt32) ((right[1] << 24) | (right[2] << 16) | (right[3] << 8) | right[4]));
            }
            return true;
        }

        public event NearLinkConnectionChanged NearLinkConnectionChanged;
    }
}
