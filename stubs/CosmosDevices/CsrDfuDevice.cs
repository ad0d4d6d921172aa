// Stand-in for a CSR BlueCore accessory in its DFU (service) image (no hardware here): a device on the CSR device interface that answers the CSR driver's I/O controls: USB descriptors, and BCCMD over HCI with a persistent store.
using System;
using System.Collections.Generic;
using Win32Api;

namespace CosmosDevices
{
    /// <summary>
    /// BCCMD requests are HCI manufacturer-extension commands (opcode 0xFC00) on channel 2: words
    /// type, length, sequence, variable id, status, then the variable's value. Each request is
    /// answered by a manufacturer event (0xFF) carrying a GETRESP with the same sequence.
    /// </summary>
    public class CsrDfuDevice : VirtualDevice
    {
        public static readonly Guid CsrInterface = new Guid("{F12D3CF8-B11D-457E-8641-BE2AF2D6D204}");

        private const uint GetDeviceDescriptor = (0x22u << 16) | (0x800u << 2);
        private const uint GetConfigDescriptor = (0x22u << 16) | (0x801u << 2);
        private const uint SendHciCommand = (0x22u << 16) | (0x802u << 2);
        private const uint GetHciEvent = (0x22u << 16) | (0x803u << 2);
        private const ushort GetResp = 0x0001, SetReq = 0x0002, VarPsSize = 0x3006, VarPs = 0x7003;
        private const ushort Ok = 0x00, NoSuchVarid = 0x01, NoValue = 0x03;

        private readonly Queue<byte[]> events = new Queue<byte[]>();

        public CsrDfuDevice(string devicePath, string location)
            : base(CsrInterface, devicePath, location)
        {
        }

        /// <summary>The persistent store: values of 16-bit words by key.</summary>
        public Dictionary<ushort, ushort[]> PersistentStore { get; } = new Dictionary<ushort, ushort[]>();

        protected override void OnOutputReport(byte[] report)
        {
        }

        protected override byte[] OnIoControl(uint controlCode, byte[] input)
        {
            switch (controlCode)
            {
                case GetDeviceDescriptor:
                    return new byte[] { 18, 1, 0x00, 0x02, 0xE0, 0x01, 0x01, 64, 0x17, 0x1A, 0xFF, 0xFF, 0x00, 0x01, 1, 2, 0, 1 };
                case GetConfigDescriptor:
                    // One configuration with the DFU interface (class 0xFE, subclass 1, protocol 2): no
                    // bug-report interface, so this is the service image, not the boot loader.
                    return new byte[] { 9, 2, 18, 0, 1, 1, 0, 0x80, 50, 9, 4, 0, 0, 0, 0xFE, 0x01, 0x02, 0 };
                case SendHciCommand:
                    if (input.Length >= 14 && input[0] == 0x00 && input[1] == 0xFC)
                        lock (events)
                            events.Enqueue(Bccmd(input));
                    return new byte[0];
                case GetHciEvent:
                    lock (events)
                        return events.Count > 0 ? events.Dequeue() : new byte[0];
                default:
                    return null;
            }
        }

        private byte[] Bccmd(byte[] packet)
        {
            ushort Word(int i) => (ushort)(packet[4 + i * 2] | (packet[5 + i * 2] << 8));
            ushort type = Word(0), words = Word(1), varid = Word(3);
            var value = new ushort[Math.Max(0, Math.Min(words - 5, (packet.Length - 14) / 2))];
            for (int i = 0; i < value.Length; i++)
                value[i] = Word(5 + i);
            ushort status = Ok;
            if (varid == VarPsSize && value.Length >= 3)
            {
                if (PersistentStore.TryGetValue(value[0], out ushort[] stored))
                    value[1] = (ushort)stored.Length;
                else
                    status = NoValue;
            }
            else if (varid == VarPs && value.Length >= 3 && type == SetReq)
            {
                PersistentStore[value[0]] = value.AsSpan(3, Math.Min(value[1], value.Length - 3)).ToArray();
            }
            else if (varid == VarPs && value.Length >= 3)
            {
                if (PersistentStore.TryGetValue(value[0], out ushort[] stored))
                    Array.Copy(stored, 0, value, 3, Math.Min(stored.Length, value.Length - 3));
                else
                    status = NoValue;
            }
            else
            {
                status = NoSuchVarid;
            }
            var reply = new List<byte> { 0xFF, 0, packet[3] };
            foreach (ushort w in new ushort[] { GetResp, words, Word(2), varid, status })
                reply.AddRange(new[] { (byte)w, (byte)(w >> 8) });
            foreach (ushort w in value)
                reply.AddRange(new[] { (byte)w, (byte)(w >> 8) });
            reply[1] = (byte)(reply.Count - 2);
            return reply.ToArray();
        }
    }
}
