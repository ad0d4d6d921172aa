using System;
using System.Xml.Serialization;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Describes a communication medium used to connect to devices.
    /// </summary>
    /// <seealso cref="System.IComparable" />
    /// <seealso cref="System.IComparable{T}" />
    [Serializable]
    public class CommunicationMediumData : IComparable, IComparable<CommunicationMediumData>
    {
        /// <summary>
        ///   Gets or sets the medium.
        /// </summary>
        /// <value>
        /// The medium.
        /// </value>
        [XmlAttribute]
        public CommunicationMedium Medium { get; set; }

        /// <summary>
        ///   Gets or sets a value indicating whether [supports wired connection].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [supports wired connection]; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute]
        public bool SupportsWiredConnection { get; set; }

        /// <summary>
        ///   Gets or sets a value indicating whether [supports wireless connection].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [supports wireless connection]; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute]
        public bool SupportsWirelessConnection { get; set; }

        /// <summary>
        ///   Gets or sets a value indicating whether this instance is wireless.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is wireless; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute]
        public bool IsWireless { get; set; }

        /// <summary>
        ///   Gets or sets the serial number.
        /// </summary>
        /// <value>
        /// The serial number.
        /// </value>
        [XmlAttribute]
        public string SerialNumber { get; set; }

        /// <summary>
        ///   Gets or sets the name of the user defined.
        /// </summary>
        /// <value>
        /// The name of the user defined.
        /// </value>
        [XmlAttribute]
        public string UserDefinedName { get; set; }

        /// <summary>
        ///   Gets or sets the firmware version.
        /// </summary>
        /// <value>
        /// The firmware version.
        /// </value>
        [XmlIgnore]
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Gets or sets whether the firmware is outdated.
        /// </summary>
        /// <value>
        /// Whether the firmware is outdated or not.
        /// </value>
        [XmlIgnore]
        public bool IsFirmwareOutdated { get; set; }

        /// <summary>
        /// Gets or sets the targeted firmware version.
        /// </summary>
        /// <value>
        /// The targeted firmware version.
        /// </value>
        [XmlIgnore]
        public string TargetFirmwareVersion { get; set; }

        /// <summary>
        ///   Gets or sets the hardware version.
        /// </summary>
        /// <value>
        /// The hardware version.
        /// </value>
        [XmlIgnore]
        public string HardwareVersion { get; set; }

        /// <summary>
        ///   Gets or sets the DLL version.
        /// </summary>
        /// <value>
        /// The DLL version.
        /// </value>
        [XmlIgnore]
        public string DllVersion { get; set; }

        /// <summary>
        /// Gets or sets whether the device is high speed.
        /// </summary>
        /// <value>
        /// Whether the device is high speed.
        /// </value>
        [XmlAttribute]
        public bool IsHighSpeed { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommunicationMediumData" /> class.
        /// </summary>
        public CommunicationMediumData()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommunicationMediumData" /> class.
        /// </summary>
        /// <param name="device">The device.</param>
        public CommunicationMediumData(ProgrammingMediumDevice device)
        {
            // The device and its CommunicationMediumDescription must be non-null. HardwareVersion
            // is not taken from the device and stays null.
            Medium = device.CommunicationMediumDescription.Medium;
            SupportsWiredConnection = device.CommunicationMediumDescription.SupportsWiredConnection;
            SupportsWirelessConnection = device.CommunicationMediumDescription.SupportsWirelessConnection;
            SerialNumber = device.SerialNumber;
            FirmwareVersion = device.FirmwareVersion;
            IsFirmwareOutdated = device.FirmwareOutdated;
            DllVersion = device.DLLVersion;
            UserDefinedName = device.MediumName;
            IsHighSpeed = device.IsHighSpeed;
            TargetFirmwareVersion = device.AvailableFirmwareVersion;
            // A device is marked wireless only when it supports wireless but not wired. A device
            // that supports both keeps the default of false and starts out as wired. Use Clone to
            // get the wireless variant.
            if (!SupportsWiredConnection && SupportsWirelessConnection)
            {
                IsWireless = true;
            }
        }

        /// <summary>
        /// Clones the medium and sets its wireless state.
        /// </summary>
        /// <param name="isWireless">if set to <c>true</c> then the cloned medium is for a wireless connection.</param>
        /// <returns>Clone of the medium.</returns>
        public CommunicationMediumData Clone(bool isWireless)
        {
            // MemberwiseClone copies every property, including the ones excluded from XML. The
            // string references are shared, but strings are immutable, so setting a property on
            // the clone leaves the original unchanged.
            var medium = (CommunicationMediumData)MemberwiseClone();
            // IsWireless is part of Equals, so a clone with the opposite wireless state is a
            // distinct entry that compares unequal to its source.
            medium.IsWireless = isWireless;
            return medium;
        }

        /// <summary>
        /// Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.
        /// </summary>
        /// <param name="other">An object to compare with this instance.</param>
        /// <returns>
        /// A value that indicates the relative order of the objects being compared. The return value has these meanings: Value Meaning Less than zero This instance precedes <paramref name="other" /> in the sort order.  Zero This instance occurs in the same position in the sort order as <paramref name="other" />. Greater than zero This instance follows <paramref name="other" /> in the sort order.
        /// </returns>
        public int CompareTo(CommunicationMediumData other)
        {
            // The fields compared below are the same nine that Equals checks, in a fixed priority
            // order. This keeps the ordering consistent with equality: the result is zero exactly
            // when Equals is true.
            if (Equals(other))
            {
                return 0;
            }
            // Media are ordered first by the underlying value of the enum, so reordering the enum
            // members changes the sort order.
            if (Medium != other.Medium)
            {
                return Medium < other.Medium ? -1 : 1;
            }
            if (SerialNumber != other.SerialNumber)
            {
                // Ordinal comparison sorts by character code and ignores culture. A null string
                // sorts before any non-null one.
                return string.Compare(SerialNumber, other.SerialNumber, StringComparison.Ordinal);
            }
            if (DllVersion != other.DllVersion)
            {
                return string.Compare(DllVersion, other.DllVersion, StringComparison.Ordinal);
            }
            if (FirmwareVersion != other.FirmwareVersion)
            {
                return string.Compare(FirmwareVersion, other.FirmwareVersion, StringComparison.Ordinal);
            }
            if (TargetFirmwareVersion != other.TargetFirmwareVersion)
            {
                return string.Compare(TargetFirmwareVersion, other.TargetFirmwareVersion, StringComparison.Ordinal);
            }
            if (HardwareVersion != other.HardwareVersion)
            {
                return string.Compare(HardwareVersion, other.HardwareVersion, StringComparison.Ordinal);
            }
            // For each flag, false sorts before true. A wired entry of a device therefore precedes
            // its wireless clone.
            if (IsWireless != other.IsWireless)
            {
                return IsWireless ? 1 : -1;
            }
            if (SupportsWirelessConnection != other.SupportsWirelessConnection)
            {
                return SupportsWirelessConnection ? 1 : -1;
            }
            if (SupportsWiredConnection != other.SupportsWiredConnection)
            {
                return SupportsWiredConnection ? 1 : -1;
            }
            return 0;
        }

        /// <summary>
        /// Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.
        /// </summary>
        /// <param name="obj">An object to compare with this instance.</param>
        /// <returns>
        /// A value that indicates the relative order of the objects being compared. The return value has these meanings: Value Meaning Less than zero This instance precedes <paramref name="obj" /> in the sort order.  Zero This instance occurs in the same position in the sort order as <paramref name="obj" />. Greater than zero This instance follows <paramref name="obj" /> in the sort order.
        /// </returns>
        public int CompareTo(object obj)
        {
            // Delegates to the typed overload so that the generic and non-generic interfaces share
            // one ordering.
            return CompareTo(obj as CommunicationMediumData);
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            var other = obj as CommunicationMediumData;
            if (other == null)
            {
                return false;
            }
            // Only these nine fields decide equality. Two descriptions that differ only in
            // user-defined name, high-speed flag or outdated-firmware flag count as equal. Static
            // string.Equals treats two null strings as equal. The version strings are not written
            // to XML, so a deserialized copy with null versions is not equal to a live description
            // of the same device.
            return Medium == other.Medium
                && SupportsWiredConnection == other.SupportsWiredConnection
                && SupportsWirelessConnection == other.SupportsWirelessConnection
                && IsWireless == other.IsWireless
                && string.Equals(SerialNumber, other.SerialNumber)
                && string.Equals(FirmwareVersion, other.FirmwareVersion)
                && string.Equals(HardwareVersion, other.HardwareVersion)
                && string.Equals(TargetFirmwareVersion, other.TargetFirmwareVersion)
                && string.Equals(DllVersion, other.DllVersion);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash mixes the same nine fields that Equals compares, so equal instances always
            // hash alike. UserDefinedName, IsHighSpeed and IsFirmwareOutdated stay out of both.
            // The multiplications run unchecked by default and wrap on overflow. For example, with
            // Medium cast to 2 and wired support true, the step below gives (2 * 397) ^ 1 = 795.
            // Because string hashes are randomized per process on .NET 8, the result must not be
            // persisted or compared across runs.
            int hashCode = (int)Medium;
            hashCode = (hashCode * 397) ^ SupportsWiredConnection.GetHashCode();
            hashCode = (hashCode * 397) ^ SupportsWirelessConnection.GetHashCode();
            hashCode = (hashCode * 397) ^ IsWireless.GetHashCode();
            hashCode = (hashCode * 397) ^ (SerialNumber != null ? SerialNumber.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (FirmwareVersion != null ? FirmwareVersion.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (TargetFirmwareVersion != null ? TargetFirmwareVersion.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (HardwareVersion != null ? HardwareVersion.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (DllVersion != null ? DllVersion.GetHashCode() : 0);
            return hashCode;
        }

        /// <summary>
        /// Implements the operator &lt;.
        /// </summary>
        /// <param name="item1">The first medium.</param>
        /// <param name="item2">The second medium.</param>
        /// <returns>Whether or not the first medium is smaller than the second one.</returns>
        public static bool operator <(CommunicationMediumData item1, CommunicationMediumData item2) => item1.CompareTo(item2) < 0;

        /// <summary>
        /// Implements the operator &gt;.
        /// </summary>
        /// <param name="item1">The item1.</param>
        /// <param name="item2">The item2.</param>
        /// <returns>Whether or not the first medium is greater than the second one.</returns>
        public static bool operator >(CommunicationMediumData item1, CommunicationMediumData item2) => item1.CompareTo(item2) > 0;

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="item1">The first medium.</param>
        /// <param name="item2">The second medium.</param>
        /// <returns>Whether or not the two mediums are equal.</returns>
        public static bool operator ==(CommunicationMediumData item1, CommunicationMediumData item2) => Equals(item1, item2);

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="item1">The first medium.</param>
        /// <param name="item2">The second medium.</param>
        /// <returns>Whether or not the two mediums are not equal.</returns>
        public static bool operator !=(CommunicationMediumData item1, CommunicationMediumData item2) => Equals(item1, item2) == false;

        /// <summary> A comparison operator to check if our left item is smaller than or equal to our right item.</summary>
        /// <param name="left">The left<see cref="CommunicationMediumData"/>.</param>
        /// <param name="right">The right<see cref="CommunicationMediumData"/>.</param>
        /// <returns>True if [left is smaller than or equal to right].</returns>
        public static bool operator <=(CommunicationMediumData left, CommunicationMediumData right) => left < right || left == right;

        /// <summary> A comparison operator to check if our left item is greater than or equal to our right item.</summary>
        /// <param name="left">The left<see cref="CommunicationMediumData"/>.</param>
        /// <param name="right">The right<see cref="CommunicationMediumData"/>.</param>
        /// <returns>True if [left is greater than or equal to right].</returns>
        public static bool operator >=(CommunicationMediumData left, CommunicationMediumData right) => left > right || left == right;
    }
}
