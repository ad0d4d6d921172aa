/*
 * Wraps a session identifier string with value equality: two instances are equal when their
 * Identifier strings match, and hash codes come from the identifier.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.RemoteVisit;

public sealed class RemoteSessionId(string identifier)
{
    public string Identifier { get; } = identifier;

    /// <summary>
    /// Yields null for a null instance instead of throwing; otherwise yields Identifier.
    /// </summary>
    public static implicit operator string(RemoteSessionId remoteSessionId)
    {
        if (remoteSessionId == null)
            return null;

        return remoteSessionId.ToString();
    }

    public override string ToString()
    {
        return Identifier;
    }

    private bool Equals(RemoteSessionId other)
    {
        return Identifier == other.Identifier;
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(this, obj))
            return true;
        // Requires an exact runtime type match, so null or any other type compares unequal.
        if (obj?.GetType() != GetType())
            return false;
        return Equals((RemoteSessionId) obj);
    }

    public override int GetHashCode()
    {
        return Identifier.GetHashCode();
    }
}
