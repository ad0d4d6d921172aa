// Stand-in for a hearing instrument's Bluetooth LE face: its GATT services and characteristics (no device here).
namespace HearingInstrument.StandIn
{
    /// <summary>
    /// The GATT attribute table of the hearing instrument: characteristic values by service and
    /// characteristic UUID (compared without regard to case), with notifications that the
    /// instrument sends when a characteristic whose notifications are enabled changes.
    /// </summary>
    public sealed class HearingInstrumentGatt
    {
        private readonly Dictionary<string, Dictionary<string, byte[]>> services = new(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<(string, string)> notifying = new();
        private readonly object sync = new();

        /// <summary>Raised with service, characteristic and new value when a notifying characteristic changes.</summary>
        public event Action<string, string, byte[]> Notified;

        /// <summary>
        /// The instrument's own handling of a client write (service, characteristic, value), run before the value is
        /// kept: it may act on the write or refuse it by throwing.
        /// </summary>
        public event Action<string, string, byte[]> Writing;

        /// <summary>Adds a characteristic (and its service) with its value, or changes the value as the instrument itself does.</summary>
        public void SetCharacteristic(string serviceUid, string characteristicUid, byte[] value)
        {
            bool notify;
            lock (sync)
            {
                if (!services.TryGetValue(serviceUid, out var characteristics))
                {
                    services[serviceUid] = characteristics = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
                }

                characteristics[characteristicUid] = (byte[])value.Clone();
                notify = notifying.Contains(Key(serviceUid, characteristicUid));
            }

            if (notify)
            {
                Notified?.Invoke(serviceUid, characteristicUid, (byte[])value.Clone());
            }
        }

        public string[] Services
        {
            get { lock (sync) { return services.Keys.ToArray(); } }
        }

        public string[] GetCharacteristics(string serviceUid)
        {
            lock (sync)
            {
                return services.TryGetValue(serviceUid, out var characteristics) ? characteristics.Keys.ToArray() : Array.Empty<string>();
            }
        }

        public byte[] Read(string serviceUid, string characteristicUid)
        {
            lock (sync)
            {
                return (byte[])Find(serviceUid, characteristicUid).Clone();
            }
        }

        /// <summary>A write from the client: the characteristic must exist; the new value is notified when enabled.</summary>
        public void Write(string serviceUid, string characteristicUid, byte[] value)
        {
            lock (sync)
            {
                Find(serviceUid, characteristicUid);
            }

            Writing?.Invoke(serviceUid, characteristicUid, (byte[])value.Clone());
            SetCharacteristic(serviceUid, characteristicUid, value);
        }

        public void SetNotification(string serviceUid, string characteristicUid, bool enable)
        {
            lock (sync)
            {
                Find(serviceUid, characteristicUid);
                if (enable)
                {
                    notifying.Add(Key(serviceUid, characteristicUid));
                }
                else
                {
                    notifying.Remove(Key(serviceUid, characteristicUid));
                }
            }
        }

        private byte[] Find(string serviceUid, string characteristicUid)
        {
            if (services.TryGetValue(serviceUid, out var characteristics) && characteristics.TryGetValue(characteristicUid, out var value))
            {
                return value;
            }

            throw new InvalidOperationException($"The instrument has no characteristic {characteristicUid} in service {serviceUid}.");
        }

        private static (string, string) Key(string serviceUid, string characteristicUid) => (serviceUid.ToUpperInvariant(), characteristicUid.ToUpperInvariant());
    }
}
