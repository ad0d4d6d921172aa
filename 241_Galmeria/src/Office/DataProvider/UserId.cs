/*
 * Identifies a user by a numeric id together with its connection handle. Two UserId instances are
 * equal only when both values match, and the hash mixes the same two fields, counting a null
 * handle as 0.
 */
using System;

namespace Galmeria.Office.DataProvider
{
    public class UserId:IUserId,IEquatable<IUserId>
    {
        public ConnectionHandle ConnectionHandle { get; set; }
        public UserId()
        {
        }
        public UserId(int id,ConnectionHandle connectionHandle)
        {
            Id = id;
            ConnectionHandle = connectionHandle;
        }

        public int Id { get; set; }
        /// <summary>
        /// Any IUserId that is not a UserId fails the cast and is never equal.
        /// </summary>
        public bool Equals(IUserId other)
        {
            return Equals(other as UserId);
        }

        public bool Equals(UserId other)
        {
            return other != null && Id == other.Id && ConnectionHandle == other.ConnectionHandle;
        }

        public override int GetHashCode()
        {
            return Id * 397 ^ ((ConnectionHandle!=null ? ConnectionHandle.GetHashCode() : 0));
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as UserId);
        }
    }
}
