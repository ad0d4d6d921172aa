using System;
using System.IO;
using CosmosInterfaces;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// BCCMD over the BlueCore's HCI channel: each request goes out as the manufacturer
    /// extension command (opcode 0xFC00, channel 2) and its reply comes back as event 0xFF on the
    /// same channel. A BCCMD packet is little-endian words: type, length (in words), sequence
    /// number, varid, status, then the payload.
    /// </summary>
    public class BccmdClient : IDisposable
    {
        public const ushort HCI_MANUFACTURER_EXTENSION = 0xFC00;
        public const byte HCI_EVENT_MANUFACTURER = 0xFF;
        public const byte CHANNEL_BCCMD = 0xC2; // first and last fragment, channel 2

        public const ushort BCCMD_GETREQ = 0x0000;
        public const ushort BCCMD_GETRESP = 0x0001;
        public const ushort BCCMD_SETREQ = 0x0002;

        public const ushort VARID_COLD_RESET = 0x4001;
        public const ushort VARID_PSSIZE = 0x3006;
        public const ushort VARID_PS = 0x7003;

        private const int Timeout = 2000;
        private readonly CsrBc csrbc;
        private ushort sequence;

        public BccmdClient(CsrBc csrbc)
        {
            this.csrbc = csrbc ?? throw new ArgumentNullException(nameof(csrbc));
        }

        /// <summary>
        /// Reads a variable; the payload words sent select what is read and have room for the
        /// answer. Returns the payload of the reply.
        /// </summary>
        public ushort[] Get(ushort varid, ushort[] payload)
        {
            return Transact(BCCMD_GETREQ, varid, payload, true);
        }

        public ushort[] Set(ushort varid, ushort[] payload)
        {
            return Transact(BCCMD_SETREQ, varid, payload, true);
        }

        /// <summary>
        /// Restarts the BlueCore; it drops off the bus, so no reply is awaited.
        /// </summary>
        public void Cold_Reset()
        {
            Transact(BCCMD_SETREQ, VARID_COLD_RESET, new ushort[4], false);
        }

        private ushort[] Transact(ushort type, ushort varid, ushort[] payload, bool awaitReply)
        {
            ushort seq = ++sequence;
            int words = 5 + Math.Max(payload.Length, 4);
            byte[] parameters = new byte[1 + words * 2];
            parameters[0] = CHANNEL_BCCMD;
            ushort[] header = { type, (ushort)words, seq, varid, (ushort)BccmdStatus.OK };
            for (int i = 0; i < header.Length; i++)
                PutWord(parameters, 1 + i * 2, header[i]);
            for (int i = 0; i < payload.Length; i++)
                PutWord(parameters, 11 + i * 2, payload[i]);

            csrbc.SendHciCommand(HCI_MANUFACTURER_EXTENSION, parameters);
            if (!awaitReply)
                return null;

            DateTime deadline = DateTime.UtcNow.AddMilliseconds(Timeout);
            while (DateTime.UtcNow < deadline)
            {
                byte[] evt = csrbc.ReceiveHciEvent((int)(deadline - DateTime.UtcNow).TotalMilliseconds);
                if (evt == null)
                    break;
                // event code, parameter length, channel descriptor, BCCMD words
                if (evt.Length < 13 || evt[0] != HCI_EVENT_MANUFACTURER || (evt[2] & 0x3F) != (CHANNEL_BCCMD & 0x3F))
                    continue;
                if (GetWord(evt, 3) != BCCMD_GETRESP || GetWord(evt, 7) != seq)
                    continue;
                ushort status = GetWord(evt, 11);
                if (status != (ushort)BccmdStatus.OK)
                    throw new IOException("BCCMD 0x" + varid.ToString("X4") + " failed: " + (BccmdStatus)status);
                ushort[] reply = new ushort[(evt.Length - 13) / 2];
                for (int i = 0; i < reply.Length; i++)
                    reply[i] = GetWord(evt, 13 + i * 2);
                return reply;
            }
            throw new IOException("BCCMD 0x" + varid.ToString("X4") + " timed out");
        }

        private static void PutWord(byte[] buffer, int offset, ushort value)
        {
            buffer[offset] = (byte)value;
            buffer[offset + 1] = (byte)(value >> 8);
        }

        private static ushort GetWord(byte[] buffer, int offset)
        {
            return (ushort)(buffer[offset] | (buffer[offset + 1] << 8));
        }

        public void Dispose()
        {
        }
    }
}
