using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Represents the instrument connection state. Includes properties like connection status, connection port, ...
    /// </summary>
    [DataContract, SessionDataContract]
    public sealed class InstrumentConnectionState : IEquatable<InstrumentConnectionState>
    {
        /// <summary>
        /// Gets or sets the communication port that is used to connect the instrument.
        /// </summary>
        /// <value>The communication port.</value>
        [DataMember(Order = 10)]
        public string CommunicationPort { get; set; }

        /// <summary>
        /// Gets or sets the connection status.
        /// </summary>
        /// <value>The connection status.</value>
        [DataMember(Order = 20)]
        public InstrumentConnectionStatus ConnectionStatus { get; set; }

        /// <summary>
        /// Gets or sets the connection conflicts (if any).
        /// </summary>
        [DataMember(Order = 30)]
        public ConnectConflictType[] ConnectConflicts { get; set; }

        /// <summary>
        /// Gets or sets the instrument (fitting-level) persistence status.
        /// </summary>
        [DataMember(Order = 40)]
        public InstrumentPersistenceStatus PersistenceStatus { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the instrument profile has been saved or not.
        /// </summary>
        [DataMember(Order = 50)]
        public bool IsSaved { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the instrument profile is muted or not.
        /// </summary>
        [DataMember(Order = 60)]
        public bool IsMuted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Bluetooth paired devices info is read
        /// </summary>
        ///  <remarks>The value is set by the process that shows the BLE read pop-up.</remarks>
        [DataMember(Order = 70)]
        public bool IsBlePairedDevicesInfoRead { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Tinnitus profile is muted or not.
        /// </summary>
        /// <remarks>The default value is true.</remarks>
        [DataMember(Order = 80)]
        public bool IsTinnitusMuted { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether there are (unflushed) settings overwritten by this connect.
        /// </summary>
        /// <remarks>
        /// This datamember is a copy from the instrumentsettingsmodule
        /// Source for the value is the InstrumentSettingsModuleDevice class.
        /// This is read there during the connect procedure.
        /// </remarks>
        [DataMember(Order = 100)]
        public bool InstrumentSettingsOverwritten { get; set; }

        /// <summary>
        /// Gets or sets the status of the last Xfit flush
        /// </summary>
        [DataMember(Order = 110)]
        public FlushStatus FlushStatus { get; set; }

        /// <summary>
        /// Creates a copy of this connection state
        /// </summary>
        /// <returns>The copy.</returns>
        public InstrumentConnectionState Copy()
        {
            // MemberwiseClone already copies every field, including the enum and bool values; only
            // the array needs separate handling below.
            InstrumentConnectionState copy = MemberwiseClone() as InstrumentConnectionState;
            copy.CommunicationPort = CommunicationPort;
            // The array is cloned so that changing conflicts on the copy does not change this
            // instance. A shallow clone is enough because the elements are enum values.
            copy.ConnectConflicts = ConnectConflicts == null ? null : ConnectConflicts.Clone() as ConnectConflictType[];
            copy.InstrumentSettingsOverwritten = InstrumentSettingsOverwritten;
            copy.FlushStatus = FlushStatus;
            return copy;
        }

        /// <summary>
        /// Determines whether the specified <see cref="Galmeria.Phoenix.BusinessLogic.InstrumentConnectionState"/> is equal to the
        /// current <see cref="Galmeria.Phoenix.BusinessLogic.InstrumentConnectionState"/>.
        /// </summary>
        /// <param name="other">The <see cref="Galmeria.Phoenix.BusinessLogic.InstrumentConnectionState"/> to compare with the current <see cref="Galmeria.Phoenix.BusinessLogic.InstrumentConnectionState"/>.</param>
        /// <returns><c>true</c> if the specified <see cref="Galmeria.Phoenix.BusinessLogic.InstrumentConnectionState"/> is equal to the current
        /// <see cref="Galmeria.Phoenix.BusinessLogic.InstrumentConnectionState"/>; otherwise, <c>false</c>.</returns>
        public bool Equals(InstrumentConnectionState other)
        {
            if (other is null)
            {
                return false;
            }

            // InstrumentSettingsOverwritten is not part of this comparison or of GetHashCode, so
            // two states that differ only in that flag compare as equal.
            return string.Equals(CommunicationPort, other.CommunicationPort)
                && ConnectionStatus == other.ConnectionStatus
                && PersistenceStatus == other.PersistenceStatus
                && Equals(other.ConnectConflicts)
                && IsSaved.Equals(other.IsSaved)
                && IsMuted.Equals(other.IsMuted)
                && IsBlePairedDevicesInfoRead.Equals(other.IsBlePairedDevicesInfoRead)
                && IsTinnitusMuted.Equals(other.IsTinnitusMuted)
                && FlushStatus == other.FlushStatus;
        }

        /// <summary>
        /// Compares the conflicts as sets, so order does not matter and [A, B] equals [B, A]. The
        /// equal-length check is the only duplicate handling, so [A, A, B] also equals [A, B, B].
        /// Null equals only null, and null does not equal an empty array.
        /// </summary>
        private bool Equals(ConnectConflictType[] other)
        {
            if (other is null)
            {
                return ConnectConflicts is null;
            }

            if (ConnectConflicts is null)
            {
                return false;
            }

            if (ConnectConflicts.Length != other.Length)
            {
                return false;
            }

            // Each element is checked in both directions, so an element present in only one array
            // fails the comparison.
            for (int index = 0; index < ConnectConflicts.Length; index++)
            {
                if (!other.Contains(ConnectConflicts[index]))
                {
                    return false;
                }

                if (!ConnectConflicts.Contains(other[index]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Determines whether the specified <see cref="Galmeria.Phoenix.BusinessLogic.InstrumentConnectionState"/> is equal to the
        /// current <see cref="Galmeria.Phoenix.BusinessLogic.InstrumentConnectionState"/>.
        /// </summary>
        /// <param name="obj">The <see cref="Galmeria.Phoenix.BusinessLogic.InstrumentConnectionState"/> to compare with the current <see cref="Galmeria.Phoenix.BusinessLogic.InstrumentConnectionState"/>.</param>
        /// <returns><c>true</c> if the specified <see cref="Galmeria.Phoenix.BusinessLogic.InstrumentConnectionState"/> is equal to the current
        /// <see cref="Galmeria.Phoenix.BusinessLogic.InstrumentConnectionState"/>; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Because the class is sealed, this check rejects only objects of other types before
            // the cast below.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((InstrumentConnectionState)obj);
        }

        /// <summary>
        /// Serves as a hash function for a <see cref="Galmeria.Phoenix.BusinessLogic.InstrumentConnectionState"/> object.
        /// </summary>
        /// <returns>A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.</returns>
        public override int GetHashCode()
        {
            // Overflow from repeated multiplication is expected and wraps around. Without
            // unchecked, a checked build context would throw.
            unchecked
            {
                // Example: a null port with ConnectionStatus value 2 gives (0 * 397) ^ 2 = 2 after
                // the next line.
                int hashCode = CommunicationPort != null ? CommunicationPort.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (int)ConnectionStatus;
                // A null array and an empty array both add nothing here. They still differ under
                // Equals, which hashing allows.
                if (ConnectConflicts != null)
                {
                    foreach (ConnectConflictType conflict in ConnectConflicts.Distinct())
                    {
                        hashCode ^= (int)conflict;
                    }
                }

                hashCode = (hashCode * 397) ^ (int)PersistenceStatus;
                // bool.GetHashCode returns 1 for true and 0 for false.
                hashCode = (hashCode * 397) ^ IsSaved.GetHashCode();
                hashCode = (hashCode * 397) ^ IsMuted.GetHashCode();
                hashCode = (hashCode * 397) ^ IsBlePairedDevicesInfoRead.GetHashCode();
                hashCode = (hashCode * 397) ^ IsTinnitusMuted.GetHashCode();
                hashCode = (hashCode * 397) ^ FlushStatus.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="left">First object.</param>
        /// <param name="right">Second object.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(InstrumentConnectionState left, InstrumentConnectionState right)
        {
            // This is the static object.Equals. It returns true when both operands are null and
            // false when only one is, and only then calls the Equals(object) override.
            return Equals(left, right);
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="left">First object.</param>
        /// <param name="right">Second object.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(InstrumentConnectionState left, InstrumentConnectionState right)
        {
            return !Equals(left, right);
        }
    }
}
