/*
 * Wraps one GATT characteristic found through a CsrGattClient, keeping its handles, properties and
 * UUID, and forwards reads, writes and descriptor discovery to that client using the value handle.
 * Every public operation first checks that the client is connected and that this object has not
 * been invalidated. Descriptors are fetched once and then cached after a successful discovery, and
 * SubscribeAsync finds the configuration descriptor in that list. Incoming values arrive through
 * the internal OnNotification and OnIndication methods, which raise the matching events.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Galmeria.Cosmos
{
    class CsrGattCharacteristic : IGattCharacteristic
    {
        internal CsrGattClient client;
        private GattCharacteristicProperties properties;
        /// <summary>
        /// Nothing here sets this back to true, so once InvalidateCache runs, every later public
        /// call throws from CheckValid.
        /// </summary>
        private bool valid = true;
        private bool allDescriptorsDiscovered = false;
        private IList<IGattDescriptor> descriptors = new List<IGattDescriptor>();

        private ushort handle;
        private ushort valueHandle;
        private ushort lastHandle;
        private Guid uuid;

        public CsrGattCharacteristic(CsrGattClient client, ushort handle, ushort valueHandle, ushort lastHandle, GattCharacteristicProperties properties, Guid uuid)
        {
            this.client = client;

            this.handle = handle;
            this.valueHandle = valueHandle;
            this.lastHandle = lastHandle;
            this.properties = properties;
            this.uuid = uuid;
        }


        /// <summary>
        /// Also clears the discovery flag and passes the invalidation on to each cached descriptor.
        /// The cast in the loop requires every cached entry to be a CsrGattDescriptor.
        /// </summary>
        internal void InvalidateCache()
        {
            this.valid = false;
            this.allDescriptorsDiscovered = false;

            foreach (CsrGattDescriptor d in this.descriptors)
            {
                d.InvalidateCache();
            }
        }

        internal void CheckValid()
        {
            if (!this.valid)
            {
                throw new InvalidOperationException("Object is no longer valid");
            }
        }

        public GattCharacteristicProperties Properties
        {
            get { return this.properties; }
        }

        public ushort Handle
        {
            get { return this.handle; }
        }

        public ushort ValueHandle
        {
            get { return this.valueHandle; }
        }

        public ushort LastHandle
        {
            get { return this.lastHandle; }
            // The setter is internal, so only code in this assembly can change the end of this
            // characteristic's handle range after construction.
            internal set { this.lastHandle = value; }
        }

        public Guid Uuid
        {
            get { return this.uuid; }
        }

        public async Task<IList<IGattDescriptor>> GetDescriptorsAsync()
        {
            client.CheckConnected();
            this.CheckValid();

            // After one successful discovery, the cached list is returned without contacting the
            // client again.
            if (this.allDescriptorsDiscovered)
            {
                return this.descriptors;
            }

            Task<IList<IGattDescriptor>> retval = this.client.GetDescriptors(this);

            // The result is cached only if discovery succeeds. After a failure the flag stays
            // false, so the next call retries. The continuation does not rethrow the fault;
            // awaiting retval below does that.
            await retval.ContinueWith(antecedent =>
            {
                if (!antecedent.IsFaulted)
                {
                    this.allDescriptorsDiscovered = true;
                    this.descriptors = antecedent.Result;
                }
            });

            return await retval;
        }

        public async Task<byte[]> ReadAsync()
        {
            client.CheckConnected();
            this.CheckValid();

            return await client.Read(this.valueHandle);
        }

        public async Task<byte[]> ReadLongAsync(bool pauseScanning = false)
        {
            client.CheckConnected();
            this.CheckValid();

            // An offset of 0 makes the long read start at the beginning of the value.
            return await client.ReadLongAsync(this.valueHandle, 0, pauseScanning);
        }

        public async Task WriteAsync(byte[] value)
        {
            client.CheckConnected();
            this.CheckValid();

            await client.Write(this.valueHandle, value);
        }

        public async Task WriteWithoutResponseAsync(byte[] value)
        {
            client.CheckConnected();
            this.CheckValid();

            await client.WriteWithoutResponse(this.valueHandle, value);
        }

        public async Task SubscribeAsync(GattClientConfiguration configuration)
        {
            client.CheckConnected();
            this.CheckValid();

            // 0x2902 is the standard Client Characteristic Configuration descriptor. Calling
            // GetDescriptorsAsync here may trigger discovery if the list is not cached yet.
            IGattDescriptor descriptor = (await this.GetDescriptorsAsync()).FirstOrDefault((d) => d.Uuid.Equals(UuidUtils.ConvertShortIdToUuid(0x2902)));
            if (descriptor == null)
            {
                throw new InvalidOperationException("Characteristic has no client configuration descriptor");
            }

            // Encodes the 16-bit configuration little-endian, low byte first. For example, a value
            // of 0x0102 gives {0x02, 0x01}.
            byte[] value = new byte[] { (byte)(configuration), (byte)((UInt16)(configuration) >> 8) };
            await descriptor.WriteAsync(value);
        }

        public event EventHandler<GattValueChangedEventArgs> Notification;
        public event EventHandler<GattValueChangedEventArgs> Indication;

        /// <summary>
        /// Does nothing once the object is invalid. Each subscriber is called separately and its
        /// exceptions are swallowed, so one failing handler cannot stop the others. Every handler
        /// gets its own args object, but all of them share the same array.
        /// </summary>
        internal void OnNotification(byte[] value)
        {
            if (this.valid && this.Notification != null)
            {
                foreach (EventHandler<GattValueChangedEventArgs> handler in this.Notification.GetInvocationList())
                {
                    try
                    {
                        handler(this, new GattValueChangedEventArgs { value = value });
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Works the same way as OnNotification, but raises the Indication event.
        /// </summary>
        internal void OnIndication(byte[] value)
        {
            if (this.valid && this.Indication != null)
            {
                foreach (EventHandler<GattValueChangedEventArgs> handler in this.Indication.GetInvocationList())
                {
                    try
                    {
                        handler(this, new GattValueChangedEventArgs { value = value });
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
