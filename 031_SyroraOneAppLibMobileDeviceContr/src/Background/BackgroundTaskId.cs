/*
 * Wraps a string identifier as a value-like key for background tasks. Equality and the hash code
 * both come from Identifier, so two instances with the same text compare equal and hash alike. The
 * id also converts implicitly to that string.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Background;

public sealed class BackgroundTaskId(string identifier) : IEquatable<BackgroundTaskId>
{
    public string Identifier { get; } = identifier;

    public static implicit operator string(BackgroundTaskId? backgroundTaskId)
    {
        // A null id converts to null here, even though the return type is declared non-nullable.
        return backgroundTaskId?.ToString()!;
    }

    public override string ToString()
    {
        return Identifier;
    }

    public override int GetHashCode()
    {
        return Identifier.GetHashCode();
    }

    public bool Equals(BackgroundTaskId? other)
    {
        return Identifier == other?.Identifier;
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // The exact type comparison also covers a null obj, which returns false before the cast
        // runs.
        if (obj?.GetType() != GetType())
        {
            return false;
        }

        return Equals((BackgroundTaskId)obj);
    }
}
