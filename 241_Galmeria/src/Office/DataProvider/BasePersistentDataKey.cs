/*
 * Identifies a persistent data item by the connection handle and id copied from it at
 * construction. Equality and the hash both rest on that pair, so keys can be compared or used in
 * hashed collections.
 */
using System;

// ReSharper disable once CheckNamespace
namespace Galmeria.Office.DataProvider
{
    public class BasePersistentDataKey : IPersistentDataKey, IEquatable<IPersistentDataKey>
    {
        public BasePersistentDataKey(IPersistentData data)
        {
            ConnectionHandle = data.ConnectionHandle;
            Id = data.Id;
        }

        private ConnectionHandle ConnectionHandle { get; set; }

        private int Id { get; set; }

        public virtual bool Equals(IPersistentDataKey other)
        {
            // A null argument, or any key not derived from this class, is never equal.
            var otherAsBaseKey = other as BasePersistentDataKey;

            if (otherAsBaseKey == null)
                return false;

            // Static object.Equals treats two null handles as equal and otherwise defers to
            // ConnectionHandle.Equals, which compares Handle numbers.
            return Equals(ConnectionHandle, otherAsBaseKey.ConnectionHandle) && Equals(Id, otherAsBaseKey.Id);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IPersistentDataKey);
        }

        public override int GetHashCode()
        {
            var hashCode = Id.GetHashCode();

            hashCode = (hashCode * 397) ^ (ConnectionHandle != (ConnectionHandle)null ? ConnectionHandle.GetHashCode() : 0);

            return hashCode;
        }
    }
}
