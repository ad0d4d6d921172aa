/*
 * Holds a serializable backup of device data with a flag saying whether a revert is allowed, and
 * gives it value semantics. Copy duplicates both properties, and equality, hashing and the
 * operators all compare those same two values.
 */
using System;
using System.Runtime.Serialization;
#pragma warning disable SA1600
namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Represents the device data backup.
    /// </summary>
    [DataContract, SessionDataContract]
    public sealed class DeviceDataBackup : IEquatable<DeviceDataBackup>
    {
        [DataMember(Order = 10)]
        public bool RevertAllowed { get; set; }

        [DataMember(Order = 30)]
        public string HiDeviceDataToRevert { get; set; }

        public DeviceDataBackup Copy()
        {
            // Sharing the string reference is enough for an independent copy, because strings are
            // immutable.
            return new DeviceDataBackup
            { 
                RevertAllowed = RevertAllowed,
                HiDeviceDataToRevert = HiDeviceDataToRevert,
            }; 
        }

        public bool Equals(DeviceDataBackup other)
        {
            if (other is null)
            {
                return false;
            }

            // string.Equals compares ordinally and treats two nulls as equal, which matches the
            // hash of 0 used for a null string.
            return RevertAllowed == other.RevertAllowed && string.Equals(HiDeviceDataToRevert, other.HiDeviceDataToRevert);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((DeviceDataBackup)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying the flag's hash by 397 before the XOR spreads its bits away from the
                // string hash, and unchecked lets the product wrap on overflow.
                return (RevertAllowed.GetHashCode() * 397) ^ (HiDeviceDataToRevert != null ? HiDeviceDataToRevert.GetHashCode() : 0);
            }
        }

        public static bool operator ==(DeviceDataBackup left, DeviceDataBackup right)
        {
            // This calls the static object.Equals, which returns true when both are null and false
            // when one is, before calling the override.
            return Equals(left, right);
        }

        public static bool operator !=(DeviceDataBackup left, DeviceDataBackup right)
        {
            return !Equals(left, right);
        }
    }
}
