/*
 * Identifies a session by four values (id, action id, action Guid and connection handle) and gives
 * it value equality over exactly those four, with a hash built from the same fields. All four are
 * data members for contract serialization, which ToString also uses to render the session as XML.
 */
using System;
using System.Runtime.Serialization;
using Phoenix.Serialize;
using Galmeria.Phoenix;

namespace Galmeria.Office.DataProvider
{
    [DataContract(Namespace = "")]
    public class SessionId : ISessionId, IEquatable<ISessionId>
    {
        public const Int32 InvalidId = 0;

        [DataMember]
        public Int32 Id { get; set; }
        [DataMember]
        public Int32 ActionId { get; set; }
        [DataMember]
        public Guid ActionGuid { get; set; }
        [DataMember]
        public ConnectionHandle ConnectionHandle { get; set; }
        public SessionId()
        {

        }
        public SessionId(Int32 id, Int32 actionId, Guid actionGuid, ConnectionHandle connectionHandle)
        {
            Id = id;
            ActionId = actionId;
            ActionGuid = actionGuid;
            ConnectionHandle = connectionHandle;
        }

        /// <summary>
        /// A new instance is built on each read, so it matches other invalid ids through Equals
        /// rather than by reference; it carries id 0, action 0, an empty Guid and no handle.
        /// </summary>
        public static ISessionId InvalidSessionId => new SessionId(InvalidId, 0, Guid.Empty,null);
        public bool Equals(SessionId other)
        {
            return other != null && Id == other.Id && ActionId == other.ActionId && ActionGuid == other.ActionGuid && ConnectionHandle == other.ConnectionHandle;
        }

        /// <summary>
        /// An ISessionId of any other type becomes null under the cast and so never compares equal.
        /// </summary>
        public bool Equals(ISessionId other)
        {
            return Equals(other as SessionId);
        }

        public override int GetHashCode()
        {
            return ((Id * 397 ^ ActionId) * 397 ^ (ConnectionHandle != null ? ConnectionHandle.GetHashCode() : 0)) * 397 ^ ActionGuid.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SessionId);
        }
        public override string ToString()
        {
            return Serialization.ToXmlString(this, null);
        }
    }
}
