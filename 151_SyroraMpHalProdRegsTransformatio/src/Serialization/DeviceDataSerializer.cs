using System.Collections.ObjectModel;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.ProdRegsTransformationEngine.Extensions;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Serialization
{
    /// <summary>
    /// Serializes DeviceData objects to bit arrays.
    /// </summary>
    internal class DeviceDataSerializer : IDeviceDataSerializer
    {
        /// <summary>
        /// The selection serializer is stored in a field and replaced on every call, so one
        /// instance must not serialize or deserialize from several threads at once.
        /// </summary>
        private readonly IDeviceSelectionSerializerResolver selectionSerializerResolver;
        private IDeviceSelectionSerializer selectionSerializer;
        private readonly IProdRegsSerializer prodRegsSerializer;
        private readonly IBusinessBlobSerializer businessSerializer;
        private readonly IHiidDataUpdater hiidDataUpdater;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceDataSerializer"/> class.
        /// </summary>
        public DeviceDataSerializer(IDeviceSelectionSerializerResolver selectionSerializerResolver, IProdRegsSerializer prodRegsSerializer, IBusinessBlobSerializer businessSerializer, IHiidDataUpdater hiidDataUpdater)
        {
            this.selectionSerializerResolver = selectionSerializerResolver ?? throw new ArgumentNullException(nameof(selectionSerializerResolver));
            this.prodRegsSerializer = prodRegsSerializer ?? throw new ArgumentNullException(nameof(prodRegsSerializer));
            this.businessSerializer = businessSerializer ?? throw new ArgumentNullException(nameof(businessSerializer));
            this.hiidDataUpdater = hiidDataUpdater ?? throw new ArgumentNullException(nameof(hiidDataUpdater));
        }

        /// <summary>
        /// Method for serializing a device data object into a byte array.
        /// </summary>
        /// <param name="deviceData">The device data to be serialized.</param>
        /// <param name="esPlatformTargetUid">The civ (ES) platform target ID.</param>
        /// <returns>Serialization results in a byte array.</returns>
        public byte[] Serialize(DeviceData deviceData, int esPlatformTargetUid)
        {
            ArgumentNullException.ThrowIfNull(deviceData, nameof(deviceData));
            if (deviceData.HiidSelection == null)
            {
                throw new InvalidOperationException("HiidSelection is null: " + nameof(deviceData.HiidSelection));
            }

            if (deviceData.HiidSelection.Version == null)
            {
                throw new InvalidOperationException("HiidSelection.Version is null: " + nameof(deviceData.HiidSelection.Version));
            }

            // The public overload checks the selection and its version before any bits are
            // written.
            var container = CreateContainer();
            var writer = CreateWriter(container);
            this.Serialize(writer, deviceData, esPlatformTargetUid);

            // The container holds whole bytes, since every section is padded; the 16-bit lengths
            // and the GUID start the buffer.
            var storeArrayStorageFittingData = container.ToByteArray();
            return storeArrayStorageFittingData;
        }

        /// <summary>
        /// Method for serializing a device data object into an array of boolean.
        /// </summary>
        /// <param name="writer">The writer to be used for writing serialized bits.</param>
        /// <param name="deviceData">The device data to be serialized.</param>
        /// <param name="esPlatformTargetUid">The civ (ES) platform target ID.</param>
        private void Serialize(IBitWriter writer, DeviceData deviceData, int esPlatformTargetUid)
        {
            ArgumentNullException.ThrowIfNull(writer, nameof(writer));
            ArgumentNullException.ThrowIfNull(deviceData, nameof(deviceData));
            if (deviceData.HiidSelection == null)
            {
                throw new ArgumentNullException(null, nameof(deviceData.HiidSelection));
            }

            if (deviceData.HiidSelection.Version == null)
            {
                throw new ArgumentNullException(null, nameof(deviceData.HiidSelection.Version));
            }

            // Properties from the HIPC configuration form the base, and the explicit selection
            // overrides them.
            var hiidData = this.CollectHiidData(deviceData);

            // Determine correct device selection serializer that corresponds to the Hiid version.
            this.selectionSerializer = this.selectionSerializerResolver.GetSerializer(hiidData.Version);

            // Write FittingId.
            writer.WriteGuid(deviceData.FittingId);

            // Serialize device selection
            var deviceSelectionContainer = CreateContainer();
            var deviceSelectionWriter = CreateWriter(deviceSelectionContainer);
            this.selectionSerializer.Serialize(deviceSelectionWriter, hiidData, esPlatformTargetUid);

            // The length is in bytes rounded up and written in 16 bits, so each section is limited
            // to 65535 bytes; longer lengths are silently cut.
            writer.WriteBits(deviceSelectionContainer.CalculateNumberOfBytesNeeded(), 16);
            writer.WriteContainer(deviceSelectionContainer, true);

            // Serialize production registers
            var prodRegsContainer = CreateContainer();
            var prodRegsWriter = CreateWriter(prodRegsContainer);
            // Production registers use the full merged HIID, not only the selection, because their
            // layout may depend on properties from the HIPC configuration.
            this.prodRegsSerializer.Serialize(prodRegsWriter, deviceData.ProdRegs, hiidData.Properties);

            writer.WriteBits(prodRegsContainer.CalculateNumberOfBytesNeeded(), 16);
            writer.WriteContainer(prodRegsContainer, true);

            // Serialize business data
            var businessDataContainer = CreateContainer();
            var businessDataWriter = CreateWriter(businessDataContainer);
            // BusinessData must not be null, or ToArray throws.
            this.businessSerializer.Serialize(businessDataWriter, deviceData.BusinessData.ToArray());

            writer.WriteBits(businessDataContainer.CalculateNumberOfBytesNeeded(), 16);
            writer.WriteContainer(businessDataContainer, true);
        }

        /// <summary>
        /// Deserializes an byte array into a device data object.
        /// </summary>
        /// <param name="hipcConfiguration">The HIPC configuration.</param>
        /// <param name="data">The serialized bytes.</param>
        /// <param name="hiidVersion">The version of Hiid to use for deserializing.</param>
        /// <param name="esPlatformTargetUid">The civ (ES) platform target ID.</param>
        /// <returns>The deserialized device data object.</returns>
        public DeviceData Deserialize(IReadOnlyDictionary<string, object> hipcConfiguration, IEnumerable<byte> data, Version hiidVersion, int esPlatformTargetUid)
        {
            // The reader reads from the start; trailing bytes after the business section are
            // ignored.
            ArgumentNullException.ThrowIfNull(data, nameof(data));

            var reader = CreateReader(CreateContainer(data));
            var deviceData = this.Deserialize(hipcConfiguration, reader, hiidVersion, esPlatformTargetUid);
            return deviceData;
        }

        /// <summary>
        /// Deserializes a bit array into a device data object.
        /// </summary>
        /// <param name="hipcConfiguration">The HIPC configuration.</param>
        /// <param name="reader">The reader to be used for reading serialized bits.</param>
        /// <param name="hiidVersion">The version of Hiid to use for deserializing.</param>
        /// <param name="esPlatformTargetUid">The civ (ES) platform target ID.</param>
        private DeviceData Deserialize(IReadOnlyDictionary<string, object> hipcConfiguration,
            IBitReader reader, Version hiidVersion, int esPlatformTargetUid)
        {
            // Determine correct device selection serializer that corresponds to the Hiid version.
            this.selectionSerializer = this.selectionSerializerResolver.GetSerializer(hiidVersion);

            ArgumentNullException.ThrowIfNull(reader, nameof(reader));

            var container = new DeviceData()
            {
                HipcConfiguration = hipcConfiguration
            };

            // Read FittingId
            container.FittingId = reader.ReadGuid();

            // Read DeviceSelectionData
            var deviceSelectionByteLength = (int)reader.ReadBitsAsLong(16);
            var deviceSelectionBytes = reader.ReadBitsAsBytes(deviceSelectionByteLength * 8);

            // Transform bytes to HIID.
            var deviceSelectionContainer = CreateContainer(deviceSelectionBytes);
            var deviceSelectionReader = CreateReader(deviceSelectionContainer);
            // The selection serializer is given the declared byte length, which is used only in
            // its error message.
            var hiidData = this.selectionSerializer.Deserialize(deviceSelectionReader, deviceSelectionByteLength, hiidVersion, esPlatformTargetUid);

            container.HiidSelection = new HiidData()
            {
                Version = hiidData.Version,
                Properties = new Dictionary<string, object>(hiidData.Properties.Where(p => this.hiidDataUpdater.GetAllowedHiidSelectionProperties().Contains(p.Key)).ToDictionary(pair => pair.Key, pair => pair.Value)),
            };
            // Read ProductionRegisters
            var prodRegsByteLength = (int)reader.ReadBitsAsLong(16);
            var prodRegsBytes = reader.ReadBitsAsBytes(prodRegsByteLength * 8);

            var prodRegsContainer = CreateContainer(prodRegsBytes);
            var prodRegsReader = CreateReader(prodRegsContainer);
            // Production registers are decoded against the full merged HIID, HIPC configuration
            // overridden by the just-read selection, as when they were written.
            var hiidfullData = this.CollectHiidData(container);
            container.ProdRegs = this.prodRegsSerializer.Deserialize(prodRegsReader, hiidfullData.Properties, prodRegsByteLength);

            // Read BusinessData
            var businessDataByteLength = (int)reader.ReadBitsAsLong(16);
            var businessDataBytes = reader.ReadBitsAsBytes(businessDataByteLength * 8);

            var businessDataContainer = CreateContainer(businessDataBytes);
            var businessDataReader = CreateReader(businessDataContainer);
            container.BusinessData = this.businessSerializer.Deserialize(businessDataReader, businessDataByteLength);

            return container;
        }

        private HiidData CollectHiidData(DeviceData deviceData)
        {
            var hiidVersion = deviceData.HiidSelection.Version;

            var hiidDict = this.hiidDataUpdater.GetHiidFromHipc(hiidVersion, deviceData.HipcConfiguration);

            foreach (var kvPair in deviceData.HiidSelection.Properties)
            {
                // Selection values are copied into the dictionary from the HIPC configuration, so
                // later changes to the result do not affect the caller's DeviceData.
                hiidDict[kvPair.Key] = HiidData.CopyHiidValue(kvPair.Value);
            }

            return new HiidData()
            {
                Version = deviceData.HiidSelection.Version,
                Properties = new ReadOnlyDictionary<string, object>(hiidDict)
            };
        }

        private HiidData CollectHiidData(IReadOnlyDictionary<string, object> hipcConfiguration, Version hiidVersion)
        {
            var hipcDict = this.hiidDataUpdater.GetHiidFromHipc(hiidVersion, hipcConfiguration: hipcConfiguration);

            return new HiidData()
            {
                Version = hiidVersion,
                Properties = new ReadOnlyDictionary<string, object>(hipcDict)
            };
        }

        /// <summary>
        /// A null argument gives an empty container, used as a target for writing.
        /// </summary>
        private static IBitContainer CreateContainer(IEnumerable<byte> data = null)
        {
            return new BitContainer(data ?? Enumerable.Empty<byte>());
        }

        private static IBitWriter CreateWriter(IBitContainer container)
        {
            ArgumentNullException.ThrowIfNull(container, nameof(container));

            return new BitWriter(container);
        }

        private static IBitReader CreateReader(IBitContainer container)
        {
            ArgumentNullException.ThrowIfNull(container, nameof(container));

            return new BitReader(container);
        }
    }
}
