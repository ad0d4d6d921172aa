/*
 * Gives a Bluetooth chip on a BCSP link the host-side calls for BCCMD variable get and set, raw
 * HCI commands and VM messages, built on abstract transport primitives that a derived class
 * implements. Each public call hands its request to a primitive. ValidateNautilus then turns a
 * false return or a nonzero transport status into an IOException, and the BCCMD calls also check
 * the chip's own status word. CheckEvents polls the link and drains the incoming BCCMD, HCI and VM
 * queues, raising the matching events. The bcspLinkUp field remembers the last link state, so
 * LinkChanged fires only when that state changes.
 */
using System;
using System.Linq;
using System.IO;
using CosmosInterfaces;

namespace Galmeria.Cosmos
{
    public abstract class BluetoothBcsp
    {
        /// <summary>
        /// Starts false, so the first poll that sees the link up raises LinkChanged(true).
        /// </summary>
        protected bool bcspLinkUp = false;

        /// <summary>
        /// Sets the DUT-mode variable with an empty payload and relies on BccmdSet for all checks.
        /// </summary>
        public void DutMode()
        {
            BccmdSet((ushort)Varids.Enable_DUT_Mode, null);
        }
        protected abstract bool CsrBcspGetLinkStatus(
            out byte status
            );
        /// <summary>
        /// Sends one BCCMD packet and returns the reply's header fields and payload. The bool
        /// result is false when the transport gave no response.
        /// </summary>
        protected abstract bool CsrBcspBcCmd(
            UInt16 TypeIn, UInt16 LengthIn, UInt16 SeqnoIn, UInt16 VaridIn, UInt16 StatusIn, UInt16[] PayloadIn,
            out byte status, out UInt16 TypeOut, out UInt16 LengthOut, out UInt16 SeqnoOut, out UInt16 VaridIOut, out UInt16 StatusOut, out UInt16[] PayloadOut
            );
        protected abstract bool CsrBcspHciCmd(
            UInt16 opcode,
            byte paramsLengthIn,
            byte[] paramsIn,
            UInt16 wait,
            out byte status, out byte eventCode, out byte paramsLengthOut, out byte[] paramsOut
            );

        // Attempt to receive an event packet from the baseband.
        // Checks the baseband memory once. If the wait time is greater
        // than 0 the method will wait for up to that much time (in ms)
        // to receive an event packet.
        protected abstract bool CsrBcspHciGetEvent(
            UInt16 wait,
            out byte eventCode,
            out byte paramsLengthOut, out byte[] paramsOut
            );
        protected abstract bool CsrBcspVmSendMsg(
            UInt16 length, UInt16 type, UInt16[] data,
            out byte status
            );
        protected abstract bool CsrBcspVmGetMsg(
            UInt16 wait,
            out UInt16 length, out UInt16 type, out UInt16[] data
            );

        /// <summary>
        /// Fetches one queued host-query packet. CheckEvents treats a returned length of 0 as an
        /// empty queue.
        /// </summary>
        protected abstract bool CsrBcspHqGetCmd(
            UInt16 wait,
            out UInt16 type, out UInt16 length, out UInt16 seqno, out UInt16 varid, out UInt16 status, out UInt16[] payload
            );

        /// <summary>
        /// A false nautilusStatus means no reply at all. Otherwise the status must equal expected
        /// exactly.
        /// </summary>
        protected void ValidateNautilus(bool nautilusStatus, byte status, byte expected)
        {
            if (!nautilusStatus) throw new IOException("No Nautilus response");

            if (status != expected) throw new IOException(string.Format("Nautilus status {0}", status));
        }
        private enum BccmdType : UInt16
        {
            GETREQ = 0,
            GETRESP = 1,
            SETREQ = 2,
        }

        /// <summary>
        /// Zero means success. Any other value becomes an IOException, named from BccmdStatus when
        /// it is a defined member of that enum, or quoted as a number otherwise.
        /// </summary>
        protected void CheckBccmdStatus(UInt16 bccmdStatus)
        {
            if (bccmdStatus != 0)
            {
                if (Enum.IsDefined(typeof(BccmdStatus), bccmdStatus)) throw new IOException("BCCMD command returned status " + Enum.GetName(typeof(BccmdStatus), bccmdStatus));
                else throw new IOException("BCCMD command returned unknown status code " + bccmdStatus);
            }
        }

        private enum Varids : ushort
        {
            Enable_DUT_Mode = 0x4016
        }

        /// <summary>
        /// Length counts 16-bit payload words, up to 128. The request length adds 5 words for the
        /// type, length, seqno, varid and status fields, so BccmdGet(v, 2) sends length 7, and a
        /// reply length of 7 then yields a 2-word result.
        /// </summary>
        public ushort[] BccmdGet(ushort varId, ushort length)
        {
            if (length > 128) throw new ArgumentOutOfRangeException("parameters must not exceed 128 words");

            ushort[] payload = new ushort[length];

            ushort ptype, plength, pseqno, pvarId, pstatus;
            byte status;
            // The first argument, 0, is the GETREQ type. The zero-filled payload gives room for
            // the value being read.
            bool nautilusStatus = CsrBcspBcCmd(
                0,
                (ushort)(length + 5),
                0,
                varId,
                0,
                payload,
                out status,
                out ptype, out plength, out pseqno, out pvarId, out pstatus, out payload);
            ValidateNautilus(nautilusStatus, status, 0);
            CheckBccmdStatus(pstatus);

            // A reply of any type other than GETRESP is rejected, even when the transport status
            // and the BCCMD status were both good.
            if (ptype != (ushort)BccmdType.GETRESP) throw new IOException("BCCMD returned unknown message type " + ptype);

            // Clamping at 5 makes a short reply length give an empty array instead of underflowing
            // the unsigned subtraction.
            if (plength < 5) plength = 5;
            plength -= 5;
            ushort[] data = new ushort[plength];

            Array.Copy(payload, data, plength);

            return data;
        }

        public void BccmdSet(UInt16 varId, UInt16[] payload)
        {
            // Null is treated as no payload, so the request length is then just the 5 header
            // words.
            if (payload != null && payload.Length > 128) throw new ArgumentOutOfRangeException("parameters must not exceed 128 words");
            if (payload == null) payload = new UInt16[0];

            UInt16[] payloadOut;
            UInt16 ptype, plength, pseqno, pvarId, pstatus;
            byte status;
            bool nautilusStatus = CsrBcspBcCmd(
                (UInt16)BccmdType.SETREQ,
                (UInt16)(payload.Length + 5),
                0,
                varId,
                0,
                payload,
                out status,
                out ptype, out plength, out pseqno, out pvarId, out pstatus, out payloadOut);
            ValidateNautilus(nautilusStatus, status, 0);
            CheckBccmdStatus(pstatus);
            // Set requests are also answered with a GETRESP-type packet, and any other type is
            // treated as an error.
            if (ptype != (ushort)BccmdType.GETRESP) throw new IOException("BCCMD returned unknown message type " + ptype);
        }

        /// <summary>
        /// The reply event is not returned. Only a transport failure or a nonzero transport status
        /// raises an exception.
        /// </summary>
        public void HciCmd(byte ogf, UInt16 ocf, byte[] parameters)
        {
            if (parameters != null && parameters.Length > 0xFF) throw new ArgumentOutOfRangeException("parameters must not exceed 255 bytes");

            // The opcode puts the group in the top 6 bits and the command in the low 10, so ogf
            // 0x03 with ocf 0x0003 gives 0x0C03. Any ocf bits above the low 10 are masked off.
            UInt16 opcode = (ushort)((ogf << 10) | (ocf & 0x03FF));
            if (parameters == null) parameters = new byte[0];
            byte eventCode, paramsLengthOut;
            byte[] paramsOut;
            byte status;

            bool nautilusStatus = CsrBcspHciCmd(opcode, (byte)parameters.Length, parameters, 0, out status, out eventCode, out paramsLengthOut, out paramsOut);
            ValidateNautilus(nautilusStatus, status, 0);

        }

        public void VmSendMsg(byte stream, byte[] message)
        {
            // Length is in words: 2 plus the message bytes rounded up to whole words, so a 3-byte
            // message gives 4 and an empty one gives 2.
            UInt16 length = (UInt16)(2 + (message.Length + 1) / 2);
            // The high byte carries the stream, and the low byte is 1 for an odd byte count or 2
            // for an even one. Stream 5 with a 3-byte message gives 0x0501.
            UInt16 type = (UInt16)((stream << 8) | ((message.Length & 0x01) == 1 ? 1 : 2));
            byte status;
            UInt16[] data = new UInt16[length - 2];
            int i = 0;
            // Packs byte pairs with BitConverter, which uses the host's byte order. A trailing odd
            // byte goes alone into the low half of the last word.
            while (i < message.Length - 1)
            {
                data[i / 2] = BitConverter.ToUInt16(message, i);
                i += 2;
            }
            if (i != message.Length) data[i / 2] = (UInt16)message[i];

            bool nautilusStatus = CsrBcspVmSendMsg(length, type, data, out status);
            ValidateNautilus(nautilusStatus, status, 0);
        }

        public event HciEvent HciEventReceived;
        protected void OnHciEvent(byte eventCode,
            byte paramsLengthOut, byte[] paramsOut)

        {
            // Handlers receive a copy trimmed to paramsLengthOut bytes, so any spare bytes in the
            // transport buffer are not passed on.
            if (HciEventReceived != null)
            {
                byte[] parameters = new Byte[paramsLengthOut];
                Array.Copy(paramsOut, parameters, paramsLengthOut);

                HciEventReceived(
                    eventCode,
                    parameters);
            }
        }

        public event VmMessage VmMsgReceived;
        protected void OnVmMsg(
            UInt16 length, UInt16 type, UInt16[] data
            )
        {
            if (VmMsgReceived != null)
            {
                // The byte count is twice the word count, less one when the high byte of type is
                // 1, and each word is unpacked low byte first. For example, length 3 with type
                // 0x0105 gives 5 bytes, and the event is raised with 0x05 as its first argument.
                int len = length * 2 - ((type >> 8) == 1 ? 1 : 0);
                byte[] data1 = new byte[len];
                int j = 0;
                while (j < len)
                {
                    data1[j] = (byte)(data[j / 2] & 0x00FF);
                    if (++j < len) data1[j] = (byte)((data[j / 2]) >> 8);
                    j++;
                }
                VmMsgReceived((byte)(type & 0xFF), data1);
            }
        }

        public event LinkStatus LinkChanged;
        protected void OnBcspLinkChanged(byte status)
        {
            if (LinkChanged != null)
            {
                // A status of 0 means the link is up.
                LinkChanged(status == 0 ? true : false);
            }
        }

        public event HqCommand HqCmdReceived;
        protected void OnHqCmdReceived(UInt16 type, UInt16 length, UInt16 seqno, UInt16 varidI, UInt16 status, UInt16[] payload)
        {
            // Only SETREQ packets with status 0 reach handlers, and all others are dropped. The 5
            // header words are subtracted as in BccmdGet, so length 7 delivers 2 payload words.
            if (HqCmdReceived != null && type == (ushort)BccmdType.SETREQ && status == 0)
            {
                if (length < 5) length = 5;
                length -= 5;
                ushort[] data = new ushort[length];

                Array.Copy(payload, data, length);

                HqCmdReceived(varidI, data);
            }
        }


        /// <summary>
        /// Runs one poll. It checks the link state first, then drains each queue with zero wait
        /// until it reports empty, in the order BCCMD, HCI, VM. An exception from any check ends
        /// the poll, leaving the later queues undrained until the next call.
        /// </summary>
        protected void CheckEvents()
        {
            byte LinkStatus;
            bool nautilusLinkStatus = CsrBcspGetLinkStatus(out LinkStatus);
            // Only the bool result is checked here, because passing 0 for both status values makes
            // that comparison always pass.
            ValidateNautilus(nautilusLinkStatus, 0, 0);

            bool newLinkUp = LinkStatus == 0;

            if (newLinkUp != bcspLinkUp)
            {
                this.bcspLinkUp = newLinkUp;
                OnBcspLinkChanged(LinkStatus);
            }
            if (BccmdSupport)
            {
                UInt16 Type, Length;
                do
                {
                    UInt16 Seqno, Varid, Status;
                    UInt16[] Payload;

                    nautilusLinkStatus = CsrBcspHqGetCmd(0, out Type, out Length, out Seqno, out Varid, out Status, out Payload);
                    ValidateNautilus(nautilusLinkStatus, 0, 0);

                    if (Length > 0)
                    {
                        OnHqCmdReceived(Type, Length, Seqno, Varid, Status, Payload);
                    }
                } while (Length > 0);
            }

            if(HciSupport)
            {
                byte eventCode;
                do
                {
                    byte paramsLengthOut;
                    byte[] paramsOut;

                    nautilusLinkStatus = CsrBcspHciGetEvent(
                    0,
                    out eventCode,
                    out paramsLengthOut, out paramsOut);
                    ValidateNautilus(nautilusLinkStatus, 0, 0);

                    // An event code of 0 means no event was waiting, and it also ends the loop.
                    if (eventCode != 0) OnHciEvent(eventCode, paramsLengthOut, paramsOut);

                } while (eventCode != 0);
            }

            if (VmSupport)
            {
                UInt16 length;
                do
                {
                    UInt16 type;
                    UInt16[] data;
                    nautilusLinkStatus = CsrBcspVmGetMsg(0, out length, out type, out data);
                    ValidateNautilus(nautilusLinkStatus, 0, 0);
                    if (length > 0) OnVmMsg(length, type, data);

                } while (length > 0);
            }
        }

        /// <summary>
        /// All three support flags are constant true, so CheckEvents always drains every queue.
        /// </summary>
        public bool BccmdSupport
        {
            get { return true; }
        }

        public bool HciSupport
        {
            get { return true; }
        }

        public bool VmSupport
        {
            get { return true; }
        }
    }
}
