/*
 * Identifies a temporary session by its owner, session id string and medium-connection flag, with
 * equality and hashing over all three so that it can serve as a dictionary key.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    public class TemporarySessionId
    {
        public TemporarySessionId(TemporarySessionOwner owner, string sessionId, bool hasMediumConnection)
        {
            Owner = owner;
            SessionId = sessionId;
            HasMediumConnection = hasMediumConnection;
        }

        public TemporarySessionOwner Owner { get; }
        public string SessionId { get; }
        public bool HasMediumConnection { get; }

        public override bool Equals(object obj)
        {
            // The `as` cast yields null both for null and for other types, so both cases compare
            // unequal.
            var tmp = obj as TemporarySessionId;
            if (ReferenceEquals(tmp, null))
            {
                return false;
            }
            return 
                tmp.Owner == Owner && 
                tmp.SessionId == SessionId &&
                tmp.HasMediumConnection == HasMediumConnection;
            }

        public override int GetHashCode()
        {
            // Each field is folded in with a multiply by 397 and an XOR, and a null owner or
            // session id contributes 0.
            return (((Owner?.GetHashCode() ?? 0)*397) ^
                    (SessionId?.GetHashCode() ?? 0))*397 ^
                   HasMediumConnection.GetHashCode();
        }
    }
}
