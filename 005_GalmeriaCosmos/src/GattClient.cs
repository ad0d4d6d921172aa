/*
 * Models a GATT client as a tree of awaitable objects. The client returns primary services, each
 * service returns its included services and characteristics, and each characteristic returns its
 * descriptors. Values are read and written through tasks on these objects, or by handle on the
 * client. Notifications and indications arrive as events once SubscribeAsync has been called.
 * Handles are ushort, the 16-bit attribute handle range.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Tasks;

#endregion

namespace Galmeria.Cosmos
{
    public interface IGattService
    {
        ushort Handle { get; }
        /// <summary>
        /// Handle and LastHandle bound the attribute handles that belong to this service.
        /// </summary>
        ushort LastHandle { get; }
        Guid Uuid { get; }

        Task<IList<IGattService>> FindIncludedServicesAsync();
        Task<IList<IGattCharacteristic>> GetCharacteristicsAsync();
    }

    public interface IGattCharacteristic
    {
        GattCharacteristicProperties Properties { get; }
        ushort Handle { get; }
        ushort ValueHandle { get; }
        ushort LastHandle { get; }
        Guid Uuid { get; }

        Task<IList<IGattDescriptor>> GetDescriptorsAsync();

        Task<byte[]> ReadAsync();
        Task<byte[]> ReadLongAsync(bool pauseScanning = false);
        Task WriteAsync(byte[] value);
        Task WriteWithoutResponseAsync(byte[] value);

        /// <summary>
        /// GattClientConfiguration is a flags enum, so Notification (1) and Indication (2) can be
        /// combined as 3, while None (0) asks for neither.
        /// </summary>
        Task SubscribeAsync(GattClientConfiguration configuration);
        event EventHandler <GattValueChangedEventArgs> Notification;
        event EventHandler<GattValueChangedEventArgs> Indication;
    }

    public interface IGattDescriptor
    {
        ushort Handle { get; }
        Guid Uuid { get; }

        Task<byte[]> ReadAsync();
        Task<byte[]> ReadLongAsync();
        Task WriteAsync(byte[] value);
    }

    public interface IGattClient
    {
        BdAddr ServerAddress { get; }
        ushort MTU { get; }
        int Timeout { get; set; }

        Task<ushort> ExchangeMtuAsync(ushort mtu);

        Task<IList<IGattService>> GetPrimaryServicesAsync();
        Task<IList<IGattService>> GetPrimaryServicesAsync(Guid uuid);

        Task<byte[]> ReadAsync(IEnumerable<IGattCharacteristic> characteristics);
        /// <summary>
        /// Returns pairs of attribute handle and value, found between startHandle and endHandle for
        /// the given UUID.
        /// </summary>
        Task<List<Tuple<ushort, Byte[]>>> ReadByUuidAsync(ushort startHandle, ushort endHandle, Guid uuid);

        /// <summary>
        /// With offset left at its default of 0, the read starts at the first byte of the value.
        /// </summary>
        Task<byte[]> ReadLongAsync(ushort handle, ushort offset = 0, bool pauseScanning = false);

        event EventHandler<GattCharacteristicValueChangedEventArgs> Notification;
        event EventHandler<GattCharacteristicValueChangedEventArgs> Indication;
    }
}
