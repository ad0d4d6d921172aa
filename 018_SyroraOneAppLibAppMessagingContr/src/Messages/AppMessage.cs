/*
 * Base for app messages with value equality: two messages are equal only when their runtime types
 * match exactly and their EqualityComponents are equal in order.
 */
using System.Collections.Generic;
using System.Linq;

namespace Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

public abstract class AppMessage
{
    public abstract AppMessageId Id { get; }

    protected abstract IEnumerable<object?> EqualityComponents { get; }

    protected IEnumerable<object> DefaultEqualityComponents => [Id];

    public sealed override bool Equals(object? obj)
    {
        if (obj is null || obj.GetType() != GetType())
        {
            return false;
        }

        var m = (AppMessage)obj;

        return EqualityComponents.SequenceEqual(m.EqualityComponents);
    }

    public sealed override int GetHashCode()
    {
        // XOR of the component hashes, with null counting as 0; Aggregate throws on an empty
        // sequence, so components must not be empty.
        return EqualityComponents
            .Select(x => x?.GetHashCode() ?? 0)
            .Aggregate((x, y) => x ^ y);
    }
}
