// Stand-in for a CSR BlueCore accessory in its DFU (service) image (no hardware here): a device on the CSR device interface that answers the CSR driver's I/O controls: USB descriptors, BCCMD over HCI with a persistent store, DFU downloads, and resets into the image its boot mode names.
using System;
using System.Collections.Generic;
using Win32Api;

namespace CosmosDevices
{
    /// <summary>
    /// BCCMD requests are HCI manufacturer-extension commands (opcode 0xFC00) on channel 2: words
    /// type, length, sequence, variable id, status, then the variable's value. Each request is
    /// answered by a manufacturer event (0xFF) carrying a GETRESP with the same sequence. A DFU
    /// download (USB DFU 1.1 class requests on endpoint 0) is kept as the firmware once manifested;
    /// a reset (port reset or BCCMD cold reset) starts the image PSKEY_INITIAL_BOOTMODE names:
    /// 1 the application image (another device at the same location), else this DFU image.
    /// </summary>
    public class CsrDfuDevice : VirtualDevice
    {
        public static readonly Guid CsrInterface = new Guid("{F12D3CF8-B11D-457E-8641-BE2AF2D6D204}");

        private const uint GetDeviceDescriptor = (0x22u << 16) | (0x800u << 2);
        private const uint GetConfigDescriptor = (0x22u << 16) | (0x801u << 2);
        private const uint SendHciCommand = (0x22u << 16) | (0x802u << 2);
        private const uint GetHciEvent = (0x22u << 16) | (0x803u << 2);
        private const uint ControlTransfer = (0x22u << 16) | (0x804u << 2);
        private const uint ResetDevice = (0x22u << 16) | (0x805u << 2);
        private const ushort GetResp = 0x0001, SetReq = 0x0002, VarPsSize = 0x3006, VarPs = 0x7003, VarColdReset = 0x4001;
        private const ushort InitialBootMode = 0x03C9;
        private const byte DfuDnload = 1, DfuGetStatus = 3, DfuClrStatus = 4, DfuAbort = 6;
        private const byte DfuIdle = 2, DfuDnloadIdle = 5, DfuManifestSync = 6, DfuManifest = 7, DfuManifestWaitReset = 8;

        private readonly List<byte> download = new List<byte>();
        private byte dfuState = DfuIdle;
        private const ushort Ok = 0x00, NoSuchVarid = 0x01, NoValue = 0x03;

        private readonly Queue<byte[]> events = new Queue<byte[]>();

        public CsrDfuDevice(string devicePath, string location)
            : base(CsrInterface, devicePath, location)
        {
        }

        /// <summary>The firmware last downloaded and manifested.</summary>
        public byte[] Firmware { get; private set; }

        /// <summary>The device the accessory shows as when it starts its application image.</summary>
        public VirtualDevice ApplicationImage { get; set; }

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
                    return new byte[] { 18, 1, 0x00, 0x02, 0, 0, 0, 64, 0x17, 0x1A, 0xFF, 0xFF, 0x00, 0x01, 1, 2, 0, 1 };
                case GetConfigDescriptor:
                    // One configuration with the DFU interface (class 0xFE, subclass 1, protocol 2) and its
                    // functional descriptor (can download, 256-byte transfers): no bug-report interface, so
                    // this is the service image, not the boot loader.
                    return new byte[] { 9, 2, 27, 0, 1, 1, 0, 0x80, 50, 9, 4, 0, 0, 0, 0xFE, 0x01, 0x02, 0, 9, 0x21, 0x01, 0xE8, 0x03, 0x00, 0x01, 0x10, 0x01 };
                case ControlTransfer:
                    return Dfu(input);
                case ResetDevice:
                    Reboot();
                    return new byte[0];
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

        /// <summary>DFU class requests: setup packet (type, request, value, index, length), then the data.</summary>
        private byte[] Dfu(byte[] setup)
        {
            switch (setup[1])
            {
                case DfuDnload when setup.Length > 8:
                    download.AddRange(setup.AsSpan(8).ToArray());
                    dfuState = DfuDnloadIdle;
                    return new byte[0];
                case DfuDnload:
                    dfuState = DfuManifestSync;
                    return new byte[0];
                case DfuGetStatus:
                    if (dfuState == DfuManifestSync)
                        dfuState = DfuManifest;
                    else if (dfuState == DfuManifest)
                    {
                        Firmware = download.ToArray();
                        dfuState = DfuManifestWaitReset;
                    }
                    return new byte[] { 0, 1, 0, 0, dfuState, 0 };
                case DfuClrStatus:
                case DfuAbort:
                    download.Clear();
                    dfuState = DfuIdle;
                    return new byte[0];
                default:
                    return new byte[0];
            }
        }

        private void Reboot()
        {
            bool application = PersistentStore.TryGetValue(InitialBootMode, out ushort[] mode) && mode.Length > 0 && mode[0] == 1 && ApplicationImage != null;
            System.Threading.Tasks.Task.Run(async () =>
            {
                await System.Threading.Tasks.Task.Delay(50);
                DeviceBus.Unplug(this);
                download.Clear();
                dfuState = DfuIdle;
                await System.Threading.Tasks.Task.Delay(50);
                DeviceBus.Plug(application ? ApplicationImage : this);
            });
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
            else if (varid == VarColdReset && type == SetReq)
            {
                Reboot();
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
