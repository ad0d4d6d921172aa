using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Represents one of possibly two paired BLE devices with the HI.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.Low, Service = "Godzilla")]
    public sealed class BlePairedDevice : System.IEquatable<BlePairedDevice>
    {
        /// <summary>
        /// Which device type
        /// </summary>
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2")]
        public DeviceType DeviceType { get; set; }

        /// <summary>
        /// Hearing Service Bluetooth address (BD_ADDR).
        /// </summary>
        [DataMember(Order = 20)]
        [DataDictionary(ValidFrom = "20.2", Comment = "This piece of data is anonymized before sending, i.e. deleted from sent data", DataSensitivity = Sensitivity.High)]
        public string BluetoothAddress { get; set; }

        /// <summary>
        /// The index
        /// </summary>
        [DataMember(Order = 30)]
        [DataDictionary(ValidFrom = "20.2")]
        public int Index { get; set; }

        /// <summary>
        /// Which side - Left or Right
        /// </summary>
        [DataMember(Order = 40)]
        [DataDictionary(ValidFrom = "20.2")]
        public Galmeria.Phoenix.StrictSide Side { get; set; }

        /// <summary>
        /// Creates a copy (a deep copy) of this
        /// </summary>
        /// <returns></returns>
        public BlePairedDevice Copy()
        {
            // Every member is an enum, an int or an immutable string, so a member-wise copy is
            // independent. BluetoothAddress is carried into the copy unchanged.
            var copy = new BlePairedDevice
            {
                DeviceType = DeviceType,
                Side = Side,
                BluetoothAddress = BluetoothAddress,
                Index = Index
            };
            return copy;
        }

        /// <summary>
        /// Called when checking for equality between two BlePairedDevice instances.
        /// </summary>
        /// <param name="other">The <see cref="BlePairedDevice"></see> to perform the equality test against.</param>
        /// <returns>True if both instances are the same; otherwise false.</returns>
        public bool Equals(BlePairedDevice? other)
        {
            if (other is null)
                return false;

            if (DeviceType != other.DeviceType) return false;
            // Ordinal, case-sensitive comparison. Addresses differing only in letter case make the
            // devices unequal.
            if (!string.Equals(BluetoothAddress, other.BluetoothAddress)) return false;
            // Boxes both ints. The result is the same as comparing them with ==.
            if (!object.Equals(Index, other.Index)) return false;
            if (Side != other.Side) return false;

            return true;
        }

        public override bool Equals(object? obj)
        {
            if (obj is null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            if (obj.GetType() != GetType())
                return false;

            return Equals((BlePairedDevice)obj);
        }

        public override int GetHashCode()
        {
            // * binds tighter than ^, so each field is multiplied before the XOR. Index and Side
            // share the factor 397, so equal values of the two cancel out: Index 2 with Side value
            // 2 contributes 0.
            return ((int)DeviceType * 397) ^ (BluetoothAddress != null ? BluetoothAddress.GetHashCode() : 0) ^ (int)Index * 397 ^ (int)Side * 397;
        }

        public static bool operator ==(BlePairedDevice left, BlePairedDevice right)
        {
            // null == null is true, one null is false, otherwise the overridden Equals decides.
            return object.Equals(left, right);
        }

        public static bool operator !=(BlePairedDevice left, BlePairedDevice right)
        {
            return !object.Equals(left, right);
        }
    }
}
