/*
 * Reads the HIID header and device-info table from one NVRAM file through the programming protocol
 * and exposes them to the variable model. LoadHiidAsync reads the version and the entry count.
 * EnsureDeviceEntryTableIsInitializedAsync uses that count to read and cache the table, which
 * ResolveDietEntriesAsync passes to the variables as key/file-index pairs. Both reads go through
 * ReadFileAsync, so LoadHiidAsync must run before the table is first needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using Syrora.MpHal.MetaxRuntimeModel.Util;
using Syrora.MpHal.Ninjago.Protocol;

namespace Syrora.MpHal.Ninjago.Logical.Hiid
{
    internal sealed class NvramHiidAccessor : IHiidAccessor
    {
        /// <summary>
        /// Header field: one byte each for the major and minor HIID version, then the 16-bit count
        /// of device-info entries.
        /// </summary>
        private const int HiidVersionAndDeviceInfoEntriesNumberOffset = 50;
        private const int DeviceInfoTableOffset = 56;
        /// <summary>
        /// Each entry is three 16-bit fields: key, file index and file size.
        /// </summary>
        private const int DeviceInfoEntryLength = 6; // bytes

        private readonly ProgrammingProtocol programmingProtocol;
        private readonly int nvramFileNumber;

        private ushort numberOfDeviceInfoEntries;
        /// <summary>
        /// Null until the table has been read once; after that it is reused and never re-read.
        /// </summary>
        private Dictionary<int, DeviceInfoEntry> deviceEntryTable;
        private readonly ILogger logger;

        /// <summary>
        /// A new dictionary is built on every access; keys are HIID variable names, values the
        /// matching Bluetooth GATT characteristic identifiers.
        /// </summary>
        internal static IReadOnlyDictionary<string, string> HiidToGattMapping => new Dictionary<string, string>()
        {
            { "aufw_pack.rf3_hiid_wireless.gap_device_name", "org.bluetooth.characteristic.gap.device_name" },
            { "aufw_pack.rf3_hiid_wireless.software_revision_string", "org.bluetooth.characteristic.software_revision_string" },
        };

        public System.Version HiidVersion { get; private set; }

        public IHICommandEventFactory CommandEventFactory => null;

        public NvramHiidAccessor(ProgrammingProtocol programmingProtocol, int nvramFileNumber)
        {
            this.programmingProtocol = programmingProtocol;
            this.nvramFileNumber = nvramFileNumber;
            this.logger = LoggerProvider.Instance?.GetLogger(this.GetType().FullName);
        }

        // The target application is not aware of these variables and will not respond to it if we read it like a normal variable. Therefore we have this mapping here.
        public IEnumerable<string> AdditionalHiidVariables => HiidToGattMapping.Keys;

        public async Task LoadHiidAsync()
        {
            // Six bytes are read but only four are consumed; for example bytes 2 and 1 give
            // Version 2.1, followed by the ushort count.
            var buffer = await this.ReadFileAsync(this.nvramFileNumber, HiidVersionAndDeviceInfoEntriesNumberOffset, DeviceInfoEntryLength).ConfigureAwait(false);

            // 2 bytes
            this.HiidVersion = new Version(buffer.GetByte(), buffer.GetByte());

            // 2 bytes
            this.numberOfDeviceInfoEntries = buffer.GetUInt16();
        }

        public async Task ResolveDietEntriesAsync(IVariable[] variables)
        {
            await this.EnsureDeviceEntryTableIsInitializedAsync().ConfigureAwait(false);

            // Each entry becomes a (key, file index) pair; the file size is not passed on.
            variables.ResolveDietEntries(this.deviceEntryTable.Select(e => new Tuple<int, int>(e.Key, e.Value.FileIndex)).ToArray());
        }

        private async Task<ByteBuffer> ReadFileAsync(int fileNumber, int address, int length)
        {
            // One NVRAM block is requested; after ReadAsync fills it, the block is fetched again
            // by locator, address and length and its cell values become the buffer.
            var physicalCollection = new PhysicalMemoryCollection();
            var locator = new Locator { FileIndex = fileNumber, Kind = LocatorType.NVRAM };
            var block = new PhysicalMemoryBlock(locator, address, length, 1);
            physicalCollection.AddBlock(block);

            await this.programmingProtocol.ReadAsync(physicalCollection, null, getNextTransactionId: null).ConfigureAwait(false);

            var filledBlock = physicalCollection.GetMemoryBlock(locator, block.Address, length);
            var dataBuffer = new ByteBuffer(filledBlock.Cells.Select(c => c.Value));

            return dataBuffer;
        }

        private async Task EnsureDeviceEntryTableIsInitializedAsync()
        {
            if (this.deviceEntryTable != null)
            {
                return;
            }

            // Assigned only after the whole table was read, so a failed read is retried on the next
            // call.
            var deviceEntryTable = new Dictionary<int, DeviceInfoEntry>();

            // The length is the count times 6 bytes, so 3 entries read 18 bytes from offset 56. If
            // LoadHiidAsync has not run, the count is zero, no entries are parsed and the empty
            // table stays cached.
            var buffer = await this.ReadFileAsync(this.nvramFileNumber, DeviceInfoTableOffset, this.numberOfDeviceInfoEntries * 6).ConfigureAwait(false);

            for (int i = 0; i < this.numberOfDeviceInfoEntries; i++)
            {
                var deviceInfoEntry = new DeviceInfoEntry
                {
                    // 2 bytes
                    Key = buffer.GetUInt16(),

                    // 2 bytes
                    FileIndex = buffer.GetUInt16(),

                    // 2 bytes
                    FileSize = buffer.GetUInt16(),
                };

                // A repeated key makes Add throw, and no table is cached.
                deviceEntryTable.Add(deviceInfoEntry.Key, deviceInfoEntry);
            }

            this.deviceEntryTable = deviceEntryTable;
        }

        /// <inheritdoc />
        public async Task<Version> GetHiidVersionAsync()
        {
            // The header is re-read from NVRAM on every call, which also refreshes the entry
            // count.
            await this.LoadHiidAsync().ConfigureAwait(false);

            return this.HiidVersion;
        }
    }
}
