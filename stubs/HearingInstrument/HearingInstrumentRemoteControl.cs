// Stand-in for a hearing instrument's remote-control service on its Bluetooth LE face (no device here).
using System.Text;

namespace HearingInstrument.StandIn
{
    /// <summary>
    /// The instrument's hearing-instrument GATT service as a phone's remote control uses it: the active program (one of
    /// the instrument's programs), the program list (available-programs bit mask, and the select-then-read program
    /// information), the main, streaming and tinnitus volumes with their ranges, its streaming status and battery, the streaming devices bonded to it and the one it streams from,
    /// the band levels of its tinnitus sound and of the streamed sound. The instrument keeps what the
    /// phone writes and reports it back; it refuses a program it does not have, a volume outside its range and the
    /// selection of an unknown program.
    /// </summary>
    public sealed class HearingInstrumentRemoteControl
    {
        public const string Service = "56772EAF-2153-4F74-ACF3-4368D99FBF5A";
        public const string ActiveProgram = "535442F7-0FF7-4FEC-9780-742F3EB00EDA";
        public const string AvailablePrograms = "DCBE7A3E-A742-4527-AEB5-CD8DEE63167F";
        public const string ProgramInfoSelect = "68BFA64E-3209-4172-B117-F7EAFCE17414";
        public const string ProgramInfo = "BBA1C7F1-B445-4657-90C3-8DBD97361A0C";
        public const string ProgramInfoVersion = "42E940EF-98C8-4CCD-A557-30425295AF89";
        public const string MainVolume = "1454E9D6-F658-4190-8589-22AA9E3021EB";
        public const string StreamingVolume = "50632720-4C0F-4BC4-960A-2404BDFDFBCA";
        public const string TinnitusVolume = "E5892EBE-97D0-4F97-8F8E-CB85D16A4CC1";
        public const string VolumeRanges = "58BBCCC5-5A57-4E00-98D5-18C6A0408DFD";
        public const string StreamingStatus = "D01AB591-D282-4EF5-B83B-538E0BF32D85";
        public const string Battery = "D5D0AFFB-35B8-4FDC-A50B-F777C90293B8";
        public const string SoundSettings = "9215A295-B813-483F-9F85-B700D0B7BC75";
        public const string BondingService = "0A23AE62-C4C2-43D1-87B1-E8C83839A063";
        public const string BondedDeviceAccess = "6EFAB52E-3002-4764-9430-016CEF4DFC87";
        public const string BondedDeviceInfo = "34DFC7CB-5252-430B-BA6D-DF2FE87914E7";
        public const string StreamingDevice = "786FF607-774D-49D6-80A5-A17E08823D91";
        public const string EqualizerSettings = "60415E72-C345-417A-BB2B-BBBA95B2C9A3";

        private const byte NoSelection = 255;

        private readonly HearingInstrumentGatt gatt;
        private readonly IReadOnlyDictionary<int, (byte Category, string Label, bool Tinnitus, bool Boostable)> programs;
        private readonly (sbyte Min, sbyte Max) mainRange;
        private readonly (sbyte Min, sbyte Max) streamingRange;
        private readonly (sbyte Min, sbyte Max) tinnitusRange;
        private readonly List<(byte Handle, byte Type, byte[] Address)> bonded = new();

        /// <summary>
        /// Adds the service to the instrument with its programs (by id; the first is active), all volumes at the top of
        /// their ranges and not muted.
        /// </summary>
        public HearingInstrumentRemoteControl(HearingInstrumentDevice instrument,
            IReadOnlyDictionary<int, (byte Category, string Label, bool Tinnitus, bool Boostable)> programs,
            (sbyte Min, sbyte Max) mainRange, (sbyte Min, sbyte Max) streamingRange, (sbyte Min, sbyte Max) tinnitusRange)
        {
            gatt = instrument.Gatt;
            this.programs = programs;
            this.mainRange = mainRange;
            this.streamingRange = streamingRange;
            this.tinnitusRange = tinnitusRange;

            var available = new byte[2];
            foreach (var id in programs.Keys)
            {
                available[id / 8] |= (byte)(1 << (id % 8));
            }

            gatt.SetCharacteristic(Service, AvailablePrograms, available);
            gatt.SetCharacteristic(Service, ActiveProgram, [(byte)programs.Keys.Min()]);
            gatt.SetCharacteristic(Service, ProgramInfoVersion, [1, 0, 0, 0]);
            gatt.SetCharacteristic(Service, ProgramInfoSelect, [NoSelection]);
            gatt.SetCharacteristic(Service, ProgramInfo, []);
            gatt.SetCharacteristic(Service, MainVolume, [(byte)mainRange.Max, 1]);
            gatt.SetCharacteristic(Service, StreamingVolume, [(byte)streamingRange.Max, 1]);
            gatt.SetCharacteristic(Service, TinnitusVolume, [(byte)tinnitusRange.Max, 1]);
            gatt.SetCharacteristic(Service, VolumeRanges,
                [(byte)mainRange.Min, (byte)mainRange.Max, (byte)streamingRange.Min, (byte)streamingRange.Max, (byte)tinnitusRange.Min, (byte)tinnitusRange.Max]);
            // Not streaming (idle, no streaming application, remote microphone neither allowed nor requested); battery
            // level, life span and low-battery threshold in percent.
            gatt.SetCharacteristic(Service, StreamingStatus, [0, 0, 0]);
            gatt.SetCharacteristic(Service, Battery, [80, 12, 20]);
            // Sound settings the phone reads, changes and writes back: tinnitus modulation off (type 0), noise
            // suppression boost off (five 255 bytes).
            gatt.SetCharacteristic(Service, SoundSettings, [0, 0, 255, 255, 255, 255, 255]);
            // The bonding service: the streaming devices bonded to the instrument (none) are listed on request.
            gatt.SetCharacteristic(BondingService, BondedDeviceAccess, [0, 0]);
            gatt.SetCharacteristic(BondingService, BondedDeviceInfo, [0]);
            // The streaming device the phone chooses: 0x10, its address, its handle.
            gatt.SetCharacteristic(Service, StreamingDevice, new byte[8]);
            // Band levels: eight tinnitus sound attenuations, then eight streamed sound gains (0 dB each).
            gatt.SetCharacteristic(Service, EqualizerSettings, new byte[16]);
            gatt.Writing += OnWriting;
        }

        /// <summary>The program the instrument runs.</summary>
        public int Program => gatt.Read(Service, ActiveProgram)[0];

        /// <summary>The main volume (signed steps) and whether it is muted.</summary>
        public (int Volume, bool Muted) Main
        {
            get
            {
                var value = gatt.Read(Service, MainVolume);
                return ((sbyte)value[0], value[1] == 0);
            }
        }

        /// <summary>
        /// A streaming device (a TV box, a remote microphone) is bonded to the instrument under a handle, with its device
        /// type and address.
        /// </summary>
        public void Bond(byte handle, byte type, byte[] address) => bonded.Add((handle, type, (byte[])address.Clone()));

        /// <summary>
        /// The instrument's streaming status changes as a streaming device starts or stops sending to it: the state (0 idle,
        /// 2 streaming from a streamer), remote microphone neither allowed nor requested, and the last used streamer's
        /// address and handle.
        /// </summary>
        public void Stream(byte state, byte[] address, byte handle) =>
            gatt.SetCharacteristic(Service, StreamingStatus, [state, 0, 0, .. address, handle]);

        /// <summary>The streamed sound's eight band gains (signed steps of 20·log10(2)/32 dB).</summary>
        public sbyte[] StreamingBandGains => gatt.Read(Service, EqualizerSettings)[8..].Select(b => (sbyte)b).ToArray();

        /// <summary>Whether the noise suppression boost is on: the boost pattern (2, 4, 1, 1, 4) after the sound settings' first two bytes.</summary>
        public bool Boost => gatt.Read(Service, SoundSettings).Skip(2).Take(5).SequenceEqual(new byte[] { 2, 4, 1, 1, 4 });

        private void OnWriting(string service, string characteristic, byte[] value)
        {
            if (string.Equals(service, BondingService, StringComparison.OrdinalIgnoreCase))
            {
                OnBondingCommand(characteristic, value);
                return;
            }

            if (!string.Equals(service, Service, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            switch (characteristic.ToUpperInvariant())
            {
                case ActiveProgram:
                    if (value.Length != 1 || !programs.ContainsKey(value[0]))
                    {
                        throw new InvalidOperationException($"The instrument has no program {string.Join(",", value)}.");
                    }

                    break;
                case ProgramInfoSelect:
                    gatt.SetCharacteristic(Service, ProgramInfo, Describe(value));
                    break;
                case MainVolume:
                    CheckVolume(value, mainRange);
                    break;
                case StreamingVolume:
                    CheckVolume(value, streamingRange);
                    break;
                case TinnitusVolume:
                    CheckVolume(value, tinnitusRange);
                    break;
                case StreamingDevice:
                    SelectStreamingDevice(value);
                    break;
                case EqualizerSettings:
                    if (value.Length != 16)
                    {
                        throw new InvalidOperationException($"Band levels {string.Join(",", value)} are not 16 bytes.");
                    }

                    break;
                case AvailablePrograms:
                case ProgramInfo:
                case ProgramInfoVersion:
                case VolumeRanges:
                case StreamingStatus:
                case Battery:
                    throw new InvalidOperationException($"Characteristic {characteristic} is read-only.");
            }
        }

        /// <summary>
        /// Bonded streaming device commands: 1 lists them, one notification each and a closing 0 (the instrument has
        /// none bonded, so only the 0); 2 removes one by handle, which it does not have.
        /// </summary>
        private void OnBondingCommand(string characteristic, byte[] value)
        {
            if (!string.Equals(characteristic, BondedDeviceAccess, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException($"Characteristic {characteristic} is read-only.");
            }

            if (value.Length >= 1 && value[0] == 1)
            {
                foreach (var device in bonded)
                {
                    gatt.SetCharacteristic(BondingService, BondedDeviceInfo, [device.Handle, device.Type, .. device.Address]);
                }

                gatt.SetCharacteristic(BondingService, BondedDeviceInfo, [0]);
                return;
            }

            throw new InvalidOperationException($"The instrument has no bonded device for command {string.Join(",", value)}.");
        }

        /// <summary>
        /// The phone chooses a bonded streaming device (0x10, address, handle): the instrument streams from it from now on
        /// (its status reports it as the last used streamer); a device it has not bonded is refused.
        /// </summary>
        private void SelectStreamingDevice(byte[] value)
        {
            if (value.Length != 8 || value[0] != 0x10 || !bonded.Any(d => d.Handle == value[7] && d.Address.SequenceEqual(value[1..7])))
            {
                throw new InvalidOperationException($"The instrument has no bonded streaming device {string.Join(",", value)}.");
            }

            var status = gatt.Read(Service, StreamingStatus);
            Stream(status[0], value[1..7], value[7]);
        }

        /// <summary>
        /// The information of the selected program: category, label length, label (UTF-8), flags (bit 0 tinnitus,
        /// bit 1 boostable); nothing once the selection is cleared.
        /// </summary>
        private byte[] Describe(byte[] selection)
        {
            if (selection.Length == 1 && selection[0] == NoSelection)
            {
                return [];
            }

            if (selection.Length != 1 || !programs.TryGetValue(selection[0], out var program))
            {
                throw new InvalidOperationException($"The instrument has no program {string.Join(",", selection)} to select.");
            }

            var label = Encoding.UTF8.GetBytes(program.Label);
            return [program.Category, (byte)label.Length, .. label, (byte)((program.Tinnitus ? 1 : 0) | (program.Boostable ? 2 : 0))];
        }

        private static void CheckVolume(byte[] value, (sbyte Min, sbyte Max) range)
        {
            if (value.Length != 2 || (sbyte)value[0] < range.Min || (sbyte)value[0] > range.Max)
            {
                throw new InvalidOperationException($"Volume {string.Join(",", value)} is outside the instrument's range {range.Min}..{range.Max}.");
            }
        }
    }
}
