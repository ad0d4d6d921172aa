/*
 * Provides numbered connection handles whose identity is the Handle integer: equality, ==, != and
 * the hash all rest on it, and copies compare equal to their source. Outside this class, handles
 * are created only through GetNewConnectionHandle because the constructor is private.
 */
using System;
using System.Runtime.Serialization;

// ReSharper disable once CheckNamespace
namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// Only Handle is serialized, and deserialized handles compare by that number.
    /// </summary>
    [DataContract]
    public sealed class ConnectionHandle : ICopiableData<ConnectionHandle>, IEquatable<ConnectionHandle>
    {
        private static int handleCount;

        [DataMember]
        public int Handle { get; set; }

        private ConnectionHandle()
        {
        }

        public static ConnectionHandle GetNewConnectionHandle()
        {
            // Post-increment returns the current count and then advances it, so the first call
            // yields 0 and the second 1.
            return new ConnectionHandle { Handle = handleCount++ };
        }

        public override int GetHashCode()
        {
            return Handle;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            var otherAsConnectionHandle = obj as ConnectionHandle;

            return otherAsConnectionHandle != null && Equals(otherAsConnectionHandle);
        }

        public static bool operator ==(ConnectionHandle first, ConnectionHandle second)
        {
            // Static object.Equals returns true for two nulls and false for one, and otherwise
            // calls the overridden Equals.
            return Equals(first, second);
        }

        public static bool operator !=(ConnectionHandle first, ConnectionHandle second)
        {
            return !Equals(first, second);
        }

        public ConnectionHandle DeepCopy()
        {
            // A shallow copy is enough because the only state is the int Handle.
            return (ConnectionHandle)MemberwiseClone();
        }

        public bool Equals(ConnectionHandle other)
        {
            // The is-null pattern bypasses the overloaded ==, which would call back into Equals.
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return Handle == other.Handle;
        }
    }
}
