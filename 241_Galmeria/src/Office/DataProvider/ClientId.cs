/*
 * Identifies a client by an integer id together with the connection it belongs to. Two ids are
 * equal only when both the id and the connection's handle number match, and the hash combines the
 * same two values. Id 0 with no connection marks an invalid client.
 */
using System;
using System.Globalization;


// ReSharper disable once CheckNamespace
namespace Galmeria.Office.DataProvider
{
    public class ClientId : IClientId, IEquatable<IClientId>
    {
        public const int InvalidId = 0;
        public int Id { get; set; }
        public ConnectionHandle ConnectionHandle { get; set; }

        public ClientId()
        {
        }

        public ClientId(int id, ConnectionHandle connectionHandle)
        {
            Id = id;
            ConnectionHandle = connectionHandle;
        }

        /// <summary>
        /// Builds a new instance on every access, so compare it with Equals, not by reference.
        /// </summary>
        public static IClientId InvalidClientId => new ClientId(InvalidId, null);

        public bool Equals(ClientId other)
        {
            // This == is ConnectionHandle's overloaded operator, so handles compare by number and
            // two nulls are equal.
            return other != null && Id == other.Id && ConnectionHandle == other.ConnectionHandle;
        }

        public bool Equals(IClientId other)
        {
            return Equals(other as ClientId);
        }

        public override int GetHashCode()
        {
            var hashCode = Id;

            hashCode = (hashCode * 397) ^ (ConnectionHandle != null ? ConnectionHandle.GetHashCode() : 0);

            return hashCode;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ClientId);
        }

        public override string ToString()
        {
            // A missing connection prints as 0, e.g. "Id:5, Connection:0".
            return string.Format(CultureInfo.InvariantCulture, "Id:{0}, Connection:{1}",
                                 Id, ConnectionHandle == null ? 0 : ConnectionHandle.Handle);
        }
    }
}
