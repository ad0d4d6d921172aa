/*
 * Extends the base nearlink fitting with request/response handling over the device protocol, keyed
 * by a one-byte id. A single-response request starts NearlinkSendReceive and stores the returned
 * handle in that id's AsyncInfo slot; SendReceiveComplete then blocks on the slot's event until
 * the NearlinkSendReceiveRsp handler, matching the handle, stores the decoded packet and status
 * and signals it. A multi-response request on the Isolated protocol goes through
 * NearlinkSendReceiveMultiple, and its packed reply is decoded at once into a per-id array that
 * SendReceiveComplete drains one response per call. Other protocols, and ids with no pending
 * request, fall through to the base class. The asyncInfo array also serves as the lock for the
 * slots and for the handle matching.
 */
using System;
using System.Threading;
#pragma warning disable 0169,0168,0117,0067

namespace Galmeria.Cosmos
{
    class LeylineProxyNearlinkFitting : LeylineNearlinkFitting
    {
        public LeylineProxyNearlinkFitting(LeylineProtocol protocol) : base(protocol) 
        {
            protocol.NearlinkSendReceiveRsp += new LeylineProtocol.NearlinkSendReceiveResponse(protocol_NearlinkSendReceiveRsp);
        }

        /// <summary>
        /// Runs for each single-response reply and finds the slot whose stored handle is the same
        /// object as the reply's handle; a reply matching no slot, for example after a timeout
        /// cleared it, is dropped.
        /// </summary>
        void protocol_NearlinkSendReceiveRsp(byte crc, byte protocol, byte ack, byte[] srcAddr, byte[] destAddr, byte receiveLength, byte[] tmpResponse, uint carrier, uint noise, byte nautilusStatus, object handle)
        {
            lock (asyncInfo)
            {
                foreach (AsyncInfo ai in asyncInfo)
                {
                    if (ai != null)
                    {
                        if (ai.handle == handle)
                        {
                            NearlinkStatus nautilusStatusEnum = NearlinkStatus.OK;
                            // Values 1 to 5 map to failure statuses, while 0 and any unlisted
                            // value leave the status OK and get decoded as a packet.
                            switch (nautilusStatus)
                            {
                                case (byte) 1 : //waiting (shouldnt occur)
                                    nautilusStatusEnum = NearlinkStatus.Waiting;
                                    break;
                                case (byte)2: //NoData
                                    nautilusStatusEnum = NearlinkStatus.NoData;
                                    break;
                                case (byte)3: //InvalidChecksum
                                    nautilusStatusEnum = NearlinkStatus.InvalidChecksum;
                                    break;
                                case (byte)4: //Timeout
                                    nautilusStatusEnum = NearlinkStatus.TimeOut;
                                    break;
                                case (byte) 5 : //error (unknown)
                                    nautilusStatusEnum = NearlinkStatus.Error;
                                    break;
                            }
                            ai.status = nautilusStatusEnum;
                            if (nautilusStatusEnum == NearlinkStatus.OK)
                            {
                                // Only the first receiveLength bytes of the reply buffer are
                                // payload.
                                byte[] respData = new byte[receiveLength];
                                Array.Copy(tmpResponse, respData, receiveLength);
                                NearlinkPacket pkt = new NearlinkPacket((NearlinkCrc)Enum.ToObject(typeof(NearlinkCrc), crc), (NearlinkProtocol)Enum.ToObject(typeof(NearlinkProtocol), protocol), ack != 0, ToNLAddress(srcAddr), ToNLAddress(destAddr), respData);
                                // Strength is carrier minus noise divided by 24, e.g. carrier 600
                                // and noise 120 give 480 / 24 = 20.0.
                                double strength = (double)((double)(carrier - noise) / 24);
                                ai.rxMessage = new NearlinkRx(pkt, strength);
                            }
                            else
                            {
                                // A failed reply still gets a NearlinkRx with no packet and zero
                                // strength, so the waiter always receives an object.
                                ai.rxMessage = new NearlinkRx(null, 0);
                            }
                            // Signalled only after rxMessage and status are written, under the
                            // lock, so the waiter in SendReceiveComplete reads complete results.
                            ai.asyncEvent.Set();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A non-null handle marks a request as outstanding; the event is auto-reset, so each Set
        /// releases exactly one wait.
        /// </summary>
        class AsyncInfo
        {
            public object handle;
            public AutoResetEvent asyncEvent;
            public NearlinkRx rxMessage;
            public NearlinkStatus status;
        }

        /// <summary>
        /// One slot per possible byte id, created lazily on first single-response use.
        /// </summary>
        private AsyncInfo[] asyncInfo = new AsyncInfo[256];
        /// <summary>
        /// A non-null entry puts the id in multi-response mode for SendReceiveComplete; the
        /// matching status entry is what it reports once every stored response has been taken.
        /// </summary>
        private NearlinkRx[][] multiResponse = new NearlinkRx[256][];
        private NearlinkStatus[] multiResponseStatus = new NearlinkStatus[256];

        public override bool SendReceiveAsync(byte id, NearlinkTx txMessage, byte responses, out SendReceiveAsyncStatus status)
        {
            // Clears any earlier multi-response results so a new request on this id is not
            // shadowed by them in SendReceiveComplete.
            multiResponse[id] = null;
            if (responses > 1)
            {
                if (txMessage.Packet.Protocol != NearlinkProtocol.Isolated)
                {
                    return base.SendReceiveAsync(id, txMessage, responses, out status);
                }
                byte[] respSizes;
                byte[] resp;
                byte nlsStatus;
                if (!m_DeviceProtocol.NearlinkSendReceiveMultiple((byte)txMessage.Packet.Crc,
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
                     out nlsStatus,
                     out respSizes,
                     out resp))
                {
                    status = SendReceiveAsyncStatus.Error;
                    return false;
                }
                // Read position in resp; entries with size zero consume no bytes and stay null.
                int cx = 0;
                multiResponse[id] = new NearlinkRx[respSizes.Length];
                byte[] respAdress = new byte[5];
                byte[] destAdress = new byte[5];
                for (int i = 0; i < respSizes.Length; i++)
                {
                    if (respSizes[i] != 0)
                    {
                        // Each stored entry is laid out as 4 bytes carrier, 4 bytes noise, one
                        // header byte, two 5-byte addresses, then respSizes[i] data bytes.
                        uint carrier = 0;
                        uint noise = 0;
                        // Big-endian assembly, e.g. bytes 00 00 02 58 give 600.
                        for (int k = 0; k < 4; k++)
                            carrier = (carrier << 8) | (resp[cx++]);
                        for (int k = 0; k < 4; k++)
                            noise = (noise << 8) | (resp[cx++]);
                        double strength = (double)((double)(carrier - noise) / 24);
                        // Both addresses are read relative to the header byte at cx, which the
                        // data follows at offset 11.
                        Array.Copy(resp, cx + 1, respAdress, 0, 5);
                        Array.Copy(resp, cx + 6, destAdress, 0, 5);
                        byte[] respData = new byte[respSizes[i]];
                        Array.Copy(resp, cx + 11, respData, 0, respData.Length);
                        // The header byte packs crc in bits 2-3, protocol in bits 4-5 and the
                        // acknowledge flag in bit 6, e.g. 0x54 gives crc 1, protocol 1 and
                        // acknowledge true.
                        multiResponse[id][i] = new NearlinkRx(new NearlinkPacket((NearlinkCrc)Enum.ToObject(typeof(NearlinkCrc), (resp[cx]>>2)&3), (NearlinkProtocol)Enum.ToObject(typeof(NearlinkProtocol), (resp[cx]>>4)&3), (resp[cx]&0x40)!=0, ToNLAddress(destAdress), ToNLAddress(respAdress), respData), strength);
                        // Skips the header byte, both addresses and the data; the eight carrier
                        // and noise bytes were consumed above.
                        cx += respSizes[i] + 11;
                    }
                    else
                    {
                        multiResponse[id][i] = null;
                    }
                }
                status = SendReceiveAsyncStatus.OK;
                multiResponseStatus[id] = NearlinkStatus.OK;
                // Busy and Error change the call status, while NoData, InvalidChecksum and TimeOut
                // keep the call OK and are instead reported by SendReceiveComplete after the
                // responses are drained.
                switch (nlsStatus)
                {
                    case 0: //OK
                        status = SendReceiveAsyncStatus.OK;
                        break;
                    case 1: //Busy
                        status = SendReceiveAsyncStatus.Busy;
                        break;
                    case 2: //NoData
                        multiResponseStatus[id] = NearlinkStatus.NoData;
                        break;
                    case 3: //InvalidChecksum
                        multiResponseStatus[id] = NearlinkStatus.InvalidChecksum;
                        break;
                    case 4: //Timeout
                        multiResponseStatus[id] = NearlinkStatus.TimeOut;
                        break;
                    case 5: //Error
                        status = SendReceiveAsyncStatus.Error;
                        break;
                    default:
                        // An unlisted code returns false with status still OK, and the decoded
                        // responses remain stored for SendReceiveComplete.
                        return false;
                }
                return true;
            }
            else
            {
                lock (asyncInfo)
                {
                    if (asyncInfo[id] == null)
                    {
                        asyncInfo[id] = new AsyncInfo();
                        asyncInfo[id].asyncEvent = new AutoResetEvent(false);
                    }
                    // An outstanding request on this id reports Busy while returning true, so
                    // callers must check status.
                    if (asyncInfo[id].handle != null)
                    {
                        status = SendReceiveAsyncStatus.Busy;
                        return true;
                    }

                    status = SendReceiveAsyncStatus.OK;

                    // The send runs inside the lock, so a reply handled on another thread blocks
                    // until the handle has been stored and can be matched.
                    return m_DeviceProtocol.NearlinkSendReceive((byte)txMessage.Packet.Crc,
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
                    out asyncInfo[id].handle);
                }
            }
        }

        public override bool SendReceiveComplete(byte id, out NearlinkRx rxMessage, out NearlinkStatus status)
        {
            // Multi-response mode: each call returns the next stored response and nulls it, and
            // once none remain it returns null with the recorded status.
            if (multiResponse[id] != null)
            {
                int i;
                for (i = 0; i < multiResponse[id].Length && multiResponse[id][i] == null; i++) ;
                if (i < multiResponse[id].Length)
                {
                    rxMessage = multiResponse[id][i];
                    multiResponse[id][i] = null;
                    status = NearlinkStatus.OK;
                }
                else
                {
                    rxMessage = null;
                    status = multiResponseStatus[id];
                }
                return true;
            }
            bool ret;
            lock (asyncInfo)
            {
                // No single-response request is pending for this id, so the base class handles it.
                if (asyncInfo[id] == null || asyncInfo[id].handle == null)
                {
                    return base.SendReceiveComplete(id, out rxMessage, out status);
                }
            }

            // Waits outside the lock so the reply handler can take the lock to fill the slot and
            // signal; the wait gives up after 3000 ms.
            ret = asyncInfo[id].asyncEvent.WaitOne(3000);
            lock (asyncInfo)
            {
                // On timeout the handle is cleared so a late reply matches nothing and the id
                // accepts new requests; the result is an empty NearlinkRx with status
                // InvalidChecksum.
                if (!ret)
                {
                    rxMessage = new NearlinkRx(null, 0);
                    asyncInfo[id].handle = null;
                    status = NearlinkStatus.InvalidChecksum;
                    return true;
                }
                // Clearing the handle frees the slot, and clearing rxMessage keeps this reply from
                // being returned again.
                asyncInfo[id].handle = null;
                rxMessage = asyncInfo[id].rxMessage;
                status = asyncInfo[id].status;
                asyncInfo[id].rxMessage = null;
            }
            return true;
        }

        /// <summary>
        /// Clears every existing slot's handle so none stays Busy, and resets its event so a
        /// leftover signal cannot satisfy the next wait; the device protocol's own flush is called
        /// on each loop pass.
        /// </summary>
        public override void Flush()
        {
            foreach (AsyncInfo ai in asyncInfo)
            {
                ((NautilusProtocol)m_DeviceProtocol).Flush();
                if (ai != null)
                {
                    ai.handle = null;
                    ai.asyncEvent.Reset();
                }
            }
        }
    }
}
